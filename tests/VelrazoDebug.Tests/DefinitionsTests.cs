/*
 * Checks what PxDebugger.Initialize reads from a definitions file: settings, memory areas, project
 * variables with their vector and structure entries, and alarm texts. A second test shows that a
 * missing file leaves every collection empty and the settings at their defaults. A later Load from
 * a missing file also empties an already filled variable collection.
 */
using System.IO;
using System.Linq;
using Velrazo.Debug;
using Velrazo.Debug.Data;
using Xunit;

namespace VelrazoDebug.Tests
{
    public class DefinitionsTests
    {
        [Fact]
        public void InitializeLoadsSettingsMemoryVariablesAndAlarms()
        {
            PxDebugger debugger = new PxDebugger();
            // These attributes are appended to the fixed ones that Defs.Write always emits.
            debugger.Initialize(Defs.Write(@"ConnectionType=""ETHERNET"" IpAddress=""127.0.0.1"" IpPort=""6100"" CommPort=""7"" Baudrate=""115200"" TimeMul=""3"" AppendOnLog=""true"""));

            PxDebugSettings settings = debugger.Settings;
            Assert.Equal("NG35", settings.TargetName);
            Assert.Equal("ETHERNET", settings.ConnectionType);
            Assert.Equal("127.0.0.1", settings.IpAddress);
            Assert.Equal(6100, settings.IpPort);
            Assert.Equal(7, settings.CommPort);
            Assert.Equal(115200, settings.Baudrate);
            Assert.Equal(1000, settings.Timeout);
            Assert.Equal(3, settings.TimeMul);
            // TimeDiv is not in the file, so it keeps -1.
            Assert.Equal(-1, settings.TimeDiv);
            Assert.Equal(2000, settings.TauValue);
            Assert.True(settings.AppendOnLog);
            Assert.Equal("TCYCLE", settings.CycleTimeVariable);
            Assert.Equal("IpPort", settings.SettingsInfo.Single(s => s.Value == "6100").Name);
            // There is one SettingsInfo entry per attribute: four fixed plus seven passed in gives
            // 11.
            Assert.Equal(11, settings.SettingsInfo.Count);

            Assert.Equal(Defs.RamStart, settings.MemoryAreas[1].StartAddr);
            Assert.Equal(Defs.LogEnd, settings.MemoryAreas[PxDebugMemoryIds.LOG_MEMORY].EndAddr);
            // The RAM copy with id 2 is added by the memory loader.
            Assert.Equal(Defs.RamStart, settings.MemoryAreas[2].StartAddr);

            // Lookup ignores case, and the bare vector name returns the whole vector entry.
            Assert.True(debugger.ProjectVariables.FindFromName("v").IsVector);
            Assert.Equal(2, debugger.ProjectVariables.FindFromName("V(2)").VectorIndex);
            PxDebugVariable item = debugger.ProjectVariables.FindFromName("S(1).Z");
            Assert.Equal(PxDebugVariable.VariableType.LONG, item.VarType);
            // Element 1 of S starts at 100 + 1 × 8 (ByteSize), and item z sits 4 bytes further,
            // giving 112. The item declared as "z" is found as "Z".
            Assert.Equal(100 + 8 + 4, item.Offset);
            // A bit may have an empty base address.
            Assert.Equal(5, debugger.ProjectVariables.FindFromName("EB").BitIndex);
            Assert.True(debugger.ProjectVariables.FindFromName("EB").IsBit);
            // Alarm 5's text joins its own description with its item's description and value,
            // which is 0 here.
            Assert.Equal("Overcurrent axis 0", debugger.LogDatas[5].ToString());
        }

        [Fact]
        public void MissingFileLeavesEverythingEmpty()
        {
            PxDebugger debugger = new PxDebugger();
            string missing = Path.Combine(Path.GetTempPath(), "no-such-defs.xml");
            debugger.Initialize(missing);

            Assert.Empty(debugger.Settings.SettingsInfo);
            Assert.Empty(debugger.Settings.MemoryAreas);
            // Without a file, IpPort falls back to 6001.
            Assert.Equal(6001, debugger.Settings.IpPort);
            Assert.Empty(debugger.ProjectVariables);
            Assert.Empty(debugger.LogDatas);

            // Loading a missing file into a filled collection leaves no name behind.
            debugger.Initialize(Defs.Write(""));
            // Load on a missing file still empties the collection, so the L from the previous
            // Initialize is gone.
            debugger.ProjectVariables.Load(missing, debugger.Provider);
            Assert.Null(debugger.ProjectVariables.FindFromName("L"));
        }
    }
}
