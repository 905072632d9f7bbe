/*
 * Contract for queuing a message to be notified after a delay.
 */
namespace EvriTec.Core.Services
{
    public interface IDelayedReactionManager
    {
        void OnRegisterNotificationCallback(object sender, DelayMessage message, bool replace=false);
    }
}
