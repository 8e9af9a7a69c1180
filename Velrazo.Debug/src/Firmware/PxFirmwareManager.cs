/*
 * Declares a class that holds no state and has only an empty constructor.
 */
namespace Velrazo.Debug.Firmware
{
  public class PxFirmwareManager
  {
    public PxFirmwareManager()
    {
    }
  }
}
