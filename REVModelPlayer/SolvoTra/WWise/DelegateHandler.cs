/*
 * Bridges the notification manager and the native model player plugin. Initialize subscribes
 * handlers for control-data, accelerator, scrubber, driving-status and mouse messages, and Destroy
 * removes them all in one call. Control-data changes from other senders are forwarded to Module1
 * together with the plugin pointer. NotifyControlDataChanged publishes local changes with this
 * instance as sender, so the two forwarding handlers skip them. Accelerator and scrubber messages
 * switch Module1's playback method before passing on their two values.
 */
using System;


using Unity;
using EvriTec.Core;
using EvriTec.Core.Services;
using SolvoTra.Data.Messages;

namespace SolvoTra.WWise
{
    using Unity = EvriTec.Core.Unity;

    // This class hosts all the delegates that the code uses to register listeners and 
    // gives the runtime somewhere to throw messages to interested code
    partial class DelegateHandler
    {
        /// <summary>
        /// This class only stores the pointer and hands it unchanged to Module1; it never
        /// dereferences or frees it.
        /// </summary>
        unsafe REVModelPlayerPlugin* modelPlugin;                  // Plugin
        /// <summary>
        /// Lets Initialize register subscriptions at most once and Destroy remove them only when
        /// they are present.
        /// </summary>
        bool initialized;
        public unsafe DelegateHandler( REVModelPlayerPlugin* _modelPlugin )
        {
            modelPlugin = _modelPlugin; 	// Plugin data pointer
            initialized = false;
        }

        public unsafe void OnEngineSimulationControlDataChanged( object sender, EngineSimulationControlDataChanged data )
        {
            // Skips messages this instance published itself through NotifyControlDataChanged, so a
            // local change is not forwarded back to Module1.
            if ( sender != this )
            {
                Module1.OnEngineSimulationControlDataChanged( modelPlugin, data );
            }
        }


        public unsafe void OnModelControlDataChanged( object sender, ModelControlDataChanged data )
        {
            if (sender != this )
            {
                Module1.OnModelControlDataChanged( modelPlugin, data );
            }
        }

        public void NotifyControlDataChanged( Object target, string fieldName, object value )
        {
            INotificationManager notificationManager = Unity.UnityContainer.Resolve<INotificationManager>();

            ControlDataChanged data;

            // The type comparison is exact, so a subclass of either wrapper, like any other
            // target, hits the return and nothing is published.
            if( target.GetType() == typeof( Wrappers.AccelDecelModelControlData ) )
                data = new ModelControlDataChanged();
            else if ( target.GetType() == typeof( Wrappers.EngineSimulationControlData ) )
                data = new EngineSimulationControlDataChanged();
            else
                return;

            data.FieldName = fieldName;
            data.Value = value;

            // Published with this as sender, which is what the sender checks in the two
            // control-data handlers rely on.
            notificationManager.Notify<ControlDataChanged>( this, data, false );
        }

        public void OnAcceleratorChanged( object sender, REVManagedWWise.Messages.AcceleratorChanged data )
        {
            float newAccel = data.Throttle;
            float newDecel = data.Brake;

            // Each input message first selects its matching playback method, so whichever of
            // accelerator or scrubber arrived last decides the active mode.
            Module1.SetPlaybackMethod( ePlaybackMethod.SAMPLETOTRACKACCELDECEL );

            Module1.SetThrottleLoad( newAccel, newDecel );
        }

        public void OnScrubberChanged( object sender, REVManagedWWise.Messages.ScrubberChanged data )
        {
            float newRPM = data.RPM;
            float newLoad = data.Load;

            Module1.SetPlaybackMethod( ePlaybackMethod.SAMPLETOTRACKRPMLOAD );

            Module1.SetRpmLoad( newRPM, newLoad );
        }

        public void OnDrivingStatusChanged( object sender, REVManagedWWise.Messages.DrivingStatusChanged data )
        {
            // Only disabling is acted on; an enabled status changes nothing until an accelerator
            // or scrubber message sets a mode.
            if( !data.Enabled )
            {
                // We were just disabled, so revert to the play simple samples mode
                Module1.SetPlaybackMethod( ePlaybackMethod.NONE );
            }
            
        }

        public void Initialize()
        {
            if (!this.initialized)
            {
                INotificationManager notificationManager = Unity.UnityContainer.Resolve<INotificationManager>();

                // Seven registrations in all, each bound to a method of this instance, and Destroy
                // drops them with a single RemoveInterest(this) call instead of one per message
                // type.
                notificationManager.RegisterInterest<object, EngineSimulationControlDataChanged>(new NotifyHandler<object, EngineSimulationControlDataChanged>(this.OnEngineSimulationControlDataChanged));
                notificationManager.RegisterInterest<object, ModelControlDataChanged>(new NotifyHandler<object, ModelControlDataChanged>(this.OnModelControlDataChanged));

                notificationManager.RegisterInterest<object, REVManagedWWise.Messages.AcceleratorChanged>( new NotifyHandler<object, REVManagedWWise.Messages.AcceleratorChanged>( this.OnAcceleratorChanged ) );
                notificationManager.RegisterInterest<object, REVManagedWWise.Messages.ScrubberChanged>( new NotifyHandler<object, REVManagedWWise.Messages.ScrubberChanged>( this.OnScrubberChanged ) );
                notificationManager.RegisterInterest<object, REVManagedWWise.Messages.DrivingStatusChanged>( new NotifyHandler<object, REVManagedWWise.Messages.DrivingStatusChanged>( this.OnDrivingStatusChanged ) );

                notificationManager.RegisterInterest<object, REVManagedWWise.Messages.MouseDownStart>( new NotifyHandler<object, REVManagedWWise.Messages.MouseDownStart>( this.OnMouseDownStart ) );
                notificationManager.RegisterInterest<object, REVManagedWWise.Messages.MouseDownFinish>( new NotifyHandler<object, REVManagedWWise.Messages.MouseDownFinish>( this.OnMouseDownFinish ) );

                this.initialized = true;
            }
        }

        public void Destroy()
        {
            if (this.initialized)
            {
                INotificationManager notificationManager = Unity.UnityContainer.Resolve<INotificationManager>();

                notificationManager.RemoveInterest(this);

                // Cleared so that a later Initialize call subscribes again.
                this.initialized = false;
            }
        }
    }
}
