/*
 * Exercises the debug library's time conversion, monitor list, one-line variable parsing, name
 * splitting and log writer. Each test builds a fresh debugger from a definitions file written by
 * Defs.Write. The monitor and log files are placed in that file's temp folder, so no two tests
 * share state.
 */
using System.IO;
using Velrazo.Debug;
using Velrazo.Debug.Data;
using Velrazo.Debug.LogData;
using Xunit;

namespace VelrazoDebug.Tests
{
    public class DataTests
    {
        [Fact]
        public void CalculateTimeUsesTargetDefaultOrSettings()
        {
            PxDebugger debugger = new PxDebugger();
            debugger.Initialize(Defs.Write(""));
            // NG35: 8 / 75 ms per tick.
            Assert.Equal(0.08, PxDebugSystemUtility.CalculateTime(750, debugger));
            // Re-initializing the same debugger replaces its settings, and the file now supplies
            // the multiplier and divisor: 1000 × 3 / 2 = 1.5.
            debugger.Initialize(Defs.Write(@"TimeMul=""3"" TimeDiv=""2"""));
            Assert.Equal(1.5, PxDebugSystemUtility.CalculateTime(1000, debugger));
            // 37 of Tau 2000 is 1.85 %, truncated to one decimal.
            Assert.Equal(1.8, PxDebugSystemUtility.CalculatePercTime(37, debugger));
        }

        [Fact]
        public void MonitorFileSavesLoadsAndDropsUnknownNames()
        {
            PxDebugger debugger = new PxDebugger();
            string path = Defs.Write("");
            debugger.Initialize(path);
            string file = Path.Combine(Path.GetDirectoryName(path), "monitor.txt");

            PxDebugMonitorVariablesCollection monitor = new PxDebugMonitorVariablesCollection(debugger);
            // Lookup ignores case, so "l" resolves to L. Names absent from ProjectVariables, like
            // GONE, are dropped without error, which leaves three entries.
            monitor.Fill(new[] { "l", "V(3)", "GONE", "S(0).A" }, debugger.ProjectVariables);
            Assert.Equal(3, monitor.Count);
            Assert.True(monitor.Save(file));
            // Save writes one name per line in the kept order, using the variable's own spelling,
            // so "l" comes back as "L".
            Assert.Equal(new[] { "L", "V(3)", "S(0).A" }, File.ReadAllLines(file));

            PxDebugMonitorVariablesCollection loaded = new PxDebugMonitorVariablesCollection(debugger);
            // Load returns how many names it accepted. A missing file gives 0 instead of throwing.
            Assert.Equal(3, loaded.Load(file, debugger.ProjectVariables));
            Assert.Equal(0, loaded.Load(file + ".missing", debugger.ProjectVariables));
        }

        [Fact]
        public void VariableFromString()
        {
            // The string holds seven comma-separated fields: name, offset, type, three numbers and
            // a last one that is -1 here. The type name parses in any case.
            PxDebugVariable v = PxDebugVariable.FromString("SPEED,12,uint,0,0,0,-1");
            Assert.Equal("SPEED", v.Name);
            Assert.Equal(12, v.Offset);
            Assert.Equal(PxDebugVariable.VariableType.UINT, v.VarType);
            // A UINT occupies two bytes.
            Assert.Equal(2, v.ByteDimension);

            // A last field of 3 turns the declared INT into a BIT variable.
            Assert.Equal(PxDebugVariable.VariableType.BIT, PxDebugVariable.FromString("FLAG,4,INT,0,0,0,3").VarType);
            // Fewer than seven fields, or a non-numeric offset, make FromString return null.
            Assert.Null(PxDebugVariable.FromString("SPEED,12,UINT"));
            Assert.Null(PxDebugVariable.FromString("SPEED,x,UINT,0,0,0,0"));
        }

        [Fact]
        public void SplitVariableName()
        {
            // A full name splits into a base name, an index in parentheses and an item after the
            // dot. Each part is optional, as the cases below show.
            PxDebugVariableNameSplitter.PxDebugVariableNameData data = PxDebugVariableNameSplitter.SplitVariableName("AXIS(3).POS");
            Assert.Equal("AXIS", data.Name);
            Assert.Equal(3, data.VectorIndex);
            Assert.Equal("POS", data.ItemName);

            Assert.Equal("SPEED", PxDebugVariableNameSplitter.SplitVariableName("SPEED").Name);
            data = PxDebugVariableNameSplitter.SplitVariableName("AXIS.POS");
            Assert.Equal("AXIS", data.Name);
            Assert.Equal("POS", data.ItemName);
            data = PxDebugVariableNameSplitter.SplitVariableName("SPEED(2)");
            Assert.Equal(2, data.VectorIndex);
            // Without a dot the item name stays null.
            Assert.Null(data.ItemName);
        }

        [Fact]
        public void LogFileIsWrittenAndRestartedUnlessAppending()
        {
            string file = Path.Combine(Path.GetDirectoryName(Defs.Write("")), "test.log");
            PxLogDataManager logger = new PxLogDataManager();
            // false starts the file empty, and Initialize returns true on success.
            Assert.True(logger.Initialize(file, false));
            logger.Log(PxDebugLogState.Info, "first", false);
            logger.Log(PxDebugLogState.Error, "second", false);
            // The file is read while the logger is still open, so each Log call has already
            // written its line.
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            // Each line ends with the state name, a space and the message. The text before that is
            // not checked.
            Assert.EndsWith("Info first", lines[0]);
            Assert.EndsWith("Error second", lines[1]);

            // With append set, Initialize keeps existing lines. Without it, the file is truncated.
            new PxLogDataManager().Initialize(file, true);
            Assert.Equal(2, File.ReadAllLines(file).Length);
            new PxLogDataManager().Initialize(file, false);
            Assert.Empty(File.ReadAllLines(file));
        }
    }
}
