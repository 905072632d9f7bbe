namespace SolvoTra.WWise
{
    partial class DelegateHandler
    {
        /// <summary>
        /// A slider of the model player is pressed: the drag is marked in the plug-in's state flag.
        /// </summary>
        public unsafe void OnMouseDownStart( object sender, REVManagedWWise.Messages.MouseDownStart data )
        {
            Module1.SetDragging( modelPlugin, true );
        }

        /// <summary>
        /// The slider is released: the drag ends and a reset the host queued meanwhile is applied.
        /// </summary>
        public unsafe void OnMouseDownFinish( object sender, REVManagedWWise.Messages.MouseDownFinish data )
        {
            Module1.SetDragging( modelPlugin, false );
            Module1.ProcessPendingReset( modelPlugin );
        }
    }
}
