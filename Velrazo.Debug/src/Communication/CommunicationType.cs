/*
 * Link kinds that CommManagerFactory turns into serial, TCP or virtual managers.
 */
namespace Velrazo.Debug.Communication
{
    public enum CommunicationType
    {
        SERIAL      = 0,
        ETHERNET    = 1,
        VIRTUAL     = 100
    }
}
