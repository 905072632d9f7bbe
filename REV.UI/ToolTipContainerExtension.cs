using System.Windows.Forms;
using Unity;
using Unity.Builder;
using Unity.Extension;
using Unity.Strategies;

namespace REV.UI
{
    /// <summary>
    /// Represents an extension to IUnityContainer that detects tool tip controls and registers them with a ToolTipHelper.
    /// </summary>
    public class ToolTipContainerExtension : UnityContainerExtension
    {
        #region Properties

        /// <summary>
        /// The strategy keeps the helper it was given in Initialize, so replacing this property
        /// afterwards does not reach it.
        /// </summary>
        public ToolTipHelper ToolTipHelper { get; set; }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initial the tool tip container extension
        /// </summary>
        /// <param name="helper">ToolTipHelper.</param>
        public ToolTipContainerExtension(ToolTipHelper helper)
        {
            ToolTipHelper = helper;
        }

        #endregion Constructor

        #region Override methods

        /// <summary>
        /// PostInitialization runs after the container has created and injected the object, so
        /// tooltip text set during build-up is already present.
        /// </summary>
        protected override void Initialize()
        {
            var strategy = new ToolTipBuilderStrategy(Container, ToolTipHelper);
            Context.Strategies.Add(strategy, UnityBuildStage.PostInitialization);
        }

        #endregion Override methods

        #region Builder strategy

        /// <summary>
        /// Represents a strategy to intercept a BuildUp call for tool tip related objects.
        /// </summary>
        private class ToolTipBuilderStrategy : BuilderStrategy
        {
            #region Fields

            private readonly IUnityContainer container;

            #endregion Fields

            #region Properties

            public ToolTipHelper ToolTipHelper { get; set; }

            #endregion Properties

            #region Constructor

            /// <summary>
            /// Initial a ToolTipBuilderStrategy
            /// </summary>
            /// <param name="container">Unity container</param>
            /// <param name="toolTipHelper">ToolTipHelper.</param>
            public ToolTipBuilderStrategy(IUnityContainer container, ToolTipHelper toolTipHelper)
            {
                ToolTipHelper = toolTipHelper;
                this.container = container;
            }

            #endregion Constructor

            #region Builder strategy methods

            /// <summary>
            /// Called after the requested object has been built up.
            /// </summary>
            /// <param name="context">Context of the build operation.</param>
            public override void PostBuildUp(ref BuilderContext context)
            {
                base.PostBuildUp(ref context);
                // We check if the object being constructed via Unity is tool tip related.
                if (context.Existing != null && context.Existing is Control)
                {
                    var control = context.Existing as Control;
                    ProcessControl(control);
                }
            }

            /// <summary>
            /// Walks the whole child tree once, at build time. Controls added later, or tooltip
            /// text set later, are not picked up.
            /// </summary>
            private void ProcessControl(Control control)
            {
                if (control is DevExpress.XtraEditors.BaseControl)
                {
                    DevExpress.XtraEditors.BaseControl baseControl = control as DevExpress.XtraEditors.BaseControl;

                    // Plain editors are registered only when they already carry non-blank tooltip
                    // text.
                    if (!string.IsNullOrWhiteSpace(baseControl.ToolTip))
                    {
                        ToolTipHelper.AddBaseControl(baseControl);
                    }
                }
                if (control is IToolTipControl)
                {
                    IToolTipControl iToolTipControl = control as IToolTipControl;
                    // The editor exposed by an IToolTipControl is registered without the text
                    // check. A control that is also a BaseControl with text can be added twice.
                    ToolTipHelper.AddBaseControl(iToolTipControl.ToolTipControl);
                }

                // Controls is a non-generic collection, hence the type test on each child.
                foreach (var child in control.Controls)
                {
                    if (child is Control)
                    {
                        ProcessControl(child as Control);
                    }
                }
            }

            #endregion Builder strategy methods
        }

        #endregion Builder strategy
    }
}
