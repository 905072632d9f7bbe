namespace EvriTec.Core.Services
{
    public interface IDelayedReactionManager
    {
        void OnRegisterNotifcationCallback(object sender, DelayMessage message, bool replace=false);
    }
}
