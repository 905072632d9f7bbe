/*
 * Holds sender and message pairs and hands each one to the notification manager once its delay
 * runs out. Time is counted down with a Windows Forms timer that ticks on the UI thread.
 * Registering a pair starts the timer, and the timer stops once the list is empty.
 */
using System;
using System.Collections.Generic;
using Unity;
using System.Windows.Forms;

namespace EvriTec.Core.Services
{
    public class DelayMessage
    {
        public DelayMessage(float delayTime, object messageToInvoke)
        {
            DelayTime = delayTime;
            MessageToInvoke = messageToInvoke;
        }
        public float DelayTime { get; set; }
        public object MessageToInvoke { get; set; }
    }
    public class DelayedReactionManager : IDelayedReactionManager
    {
        private Timer Timer;

        [Dependency]
        public INotificationManager NotificationManager { get; set; }

        /// <summary>
        /// Unity calls this after building the object, and OnRegisterNotificationCallback relies on
        /// Timer already existing.
        /// </summary>
        [InjectionMethod]
        public void SetupTimer()
        {
            Timer = new Timer();
            Timer.Tick += new EventHandler(Timer_Tick);
            Timer.Enabled = false;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Works on a copy because entries are removed from Messages during the loop.
            var copy = new Tuple<object, DelayMessage>[Messages.Count];
            Messages.CopyTo(copy);

            foreach (var val in copy)
            {
                // Each tick subtracts the timer interval, 100 ms by default, so a 250 ms delay
                // goes to 150, then 50, then -50, and fires on the third tick.
                val.Item2.DelayTime -= Timer.Interval;
                if (val.Item2.DelayTime < 0)
                {
                    Messages.Remove(val);
                    // MessageToInvoke is passed as object, but Notify still matches topics by its
                    // runtime type.
                    NotificationManager.Notify(val.Item1, val.Item2.MessageToInvoke);
                }
            }
            if (Messages.Count == 0)
            {
                Timer.Stop();
                Timer.Enabled = false;
            }
        }

        List<Tuple<object, DelayMessage>> Messages = new List<Tuple<object,DelayMessage>>();

        public void OnRegisterNotificationCallback(object sender, DelayMessage message, bool replace = false)
        {
            if (replace)
            {
                // Compares the runtime type of the DelayMessage itself, not of MessageToInvoke,
                // and compares senders by reference.
                Messages.RemoveAll(x => x.Item1 == sender && x.Item2.GetType() == message.GetType());
            }
            Messages.Add(new Tuple<object,DelayMessage>(sender, message));
            if (!Timer.Enabled)
            {
                Timer.Enabled = true;
                Timer.Start();
            }
        }
    }
}
