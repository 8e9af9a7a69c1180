/*
 * Command codes for the debugger link. COM_WRITE and IDWRITEMEMORY share the value 2, so turning 2
 * back into a name may give either one.
 */
namespace Velrazo.Debug
{
    public enum PxDebuggerCommand
    {
        COM_READ                = 0x1,
        COM_WRITE               = 0x2,
        IDWRITEMEMORY           = 0x2,
        IDREADINT32MEMORY       = 0x3,
        COM_READ_PUNT           = 0x0E,
        IDWRITECHARMEMORY       = 16,
        IDREADCHARMEMORY        = 17,
    }
}
