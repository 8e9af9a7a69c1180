/*
 * Static helpers that scale a raw value read from the board, using the settings of the PxDebugger
 * passed in: one into time, one into a percentage of TauValue.
 */
namespace Velrazo.Debug
{
    using Velrazo.Debug.Data;

    public class PxDebugSystemUtility
    {
        public static double CalculateTime(double val, PxDebugger debugger)
        {
            if (debugger == null)
            {
                return 0;
            }

            if (debugger.Settings == null)
            {
                return 0;
            }

            double mul = debugger.Settings.TimeMul;
            double div = debugger.Settings.TimeDiv;

            // A negative TimeMul or TimeDiv counts as unset. A fixed ratio is then chosen by
            // target name, with 1/1 for any target not listed.
            if (mul < 0 || div < 0)
            {
                // Se non abbiamo il Mul/Div dall'xml, lo calcoliamo in base al target
                switch (debugger.Settings.TargetName)
                {
                    case "NG35":
                        mul = 8;
                        div = 75;
                        break;

                    case "NGWARP":
                        mul = 8;
                        div = 125;
                        break;

                    case "NGM-EVO":
                        mul = 8;
                        div = 10;
                        break;

                    case "NGQ":
                        mul = 8;
                        div = 10;
                        break;

                    default:
                        mul = 1;
                        div = 1;
                        break;
                }
            }

            // COMPUTE
            double c = val * mul / div; // in ms
            // These steps amount to truncating val*mul/div to a whole number and dividing by 1000.
            // For example, val 100 with 8/125 gives 6.4, truncated to 6, and the method returns
            // 0.006.
            c = c / 1000;    // in secondi
            c = (int)(c * 1000); // in millisecondi
            return c / 1000;
        }

        public static double CalculatePercTime(double val, PxDebugger debugger)
        {
            // The percentage is truncated toward zero to one decimal: val 1 with TauValue 3 gives
            // 33.33, times 10 is 333, and the method returns 33.3.
            return (int)((val * 100.0 / debugger.Settings.TauValue) * 10) / 10.0;
        }
    }
}
