/*
 * Writes a definitions file into a new temp folder on each call and returns its path. Tests
 * therefore never share files and can write logs or monitor lists beside it. The caller's settings
 * text is spliced verbatim into the Settings element. The rest is fixed: two memory areas, one
 * variable of each scalar type, bit, vector and structure entries, and one alarm.
 */
using System;
using System.IO;

namespace VelrazoDebug.Tests
{
    /// <summary>
    /// Writes a small definitions file into a temp folder.
    /// </summary>
    public static class Defs
    {
        /// <summary>
        /// Start of memory type 1; tests compare area start addresses against it.
        /// </summary>
        public const int RamStart = 4096;
        /// <summary>
        /// LogStart and LogEnd bound memory type 100, and tests read LogEnd back as the end of the
        /// log area.
        /// </summary>
        public const int LogStart = 16384;
        public const int LogEnd = 17407;

        public static string Write(string settings)
        {
            // A GUID in "N" format gives a unique folder name without dashes.
            string dir = Path.Combine(Path.GetTempPath(), "velrazo-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "defs.xml");
            // The interpolated verbatim string needs doubled quotes for XML attributes. settings
            // is inserted as raw attribute text, so it must be valid attributes or empty.
            File.WriteAllText(path, $@"<Project>
  <Settings TargetName=""NG35"" Timeout=""1000"" TauValue=""2000"" CycleTimeVariable=""TCYCLE"" {settings} />
  <Memory Type=""1"" Offset=""{RamStart}"" EndOffset=""8191"" />
  <Memory Type=""100"" Offset=""{LogStart}"" EndOffset=""{LogEnd}"" />
  <Variable Name=""TCYCLE"" BaseAddress=""0"" VarType=""UINT"" MemType=""1"" VectorSize=""0"" VectorIndex=""-1"" BitIndex=""-1"" />
  <Variable Name=""C"" BaseAddress=""2"" VarType=""CHAR"" MemType=""1"" VectorSize=""0"" VectorIndex=""-1"" BitIndex=""-1"" />
  <Variable Name=""UC"" BaseAddress=""3"" VarType=""UCHAR"" MemType=""1"" VectorSize=""0"" VectorIndex=""-1"" BitIndex=""-1"" />
  <Variable Name=""I"" BaseAddress=""4"" VarType=""INT"" MemType=""1"" VectorSize=""0"" VectorIndex=""-1"" BitIndex=""-1"" />
  <Variable Name=""L"" BaseAddress=""8"" VarType=""LONG"" MemType=""1"" VectorSize=""0"" VectorIndex=""-1"" BitIndex=""-1"" />
  <Variable Name=""F"" BaseAddress=""16"" VarType=""FLOAT"" MemType=""1"" VectorSize=""0"" VectorIndex=""-1"" BitIndex=""-1"" />
  <Variable Name=""B"" BaseAddress=""24"" VarType=""BIT"" MemType=""1"" VectorSize=""4"" VectorIndex=""-1"" BitIndex=""3"" />
  <Variable Name=""EB"" BaseAddress="""" VarType=""BIT"" MemType=""1"" VectorSize=""1"" VectorIndex=""-1"" BitIndex=""5"" />
  <Variable Name=""BAD"" BaseAddress=""28"" VarType=""BIT"" MemType=""1"" VectorSize=""1"" VectorIndex=""-1"" BitIndex=""9"" />
  <Variable Name=""V"" BaseAddress=""32"" VarType=""INT"" MemType=""1"" VectorSize=""4"" VectorIndex=""-1"" BitIndex=""-1"" />
  <Variable Name=""FV"" BaseAddress=""200"" VarType=""FLOAT"" MemType=""1"" VectorSize=""3"" VectorIndex=""-1"" BitIndex=""-1"" />
  <Variable Name=""S"" BaseAddress=""100"" VarType=""STRUCT"" ByteSize=""8"" MemType=""1"" VectorSize=""2"" VectorIndex=""-1"" BitIndex=""-1"">
    <Items><Item Name=""A"" VarType=""INT"" ByteSize=""2"" BaseOffset=""0"" /><Item Name=""z"" VarType=""LONG"" ByteSize=""4"" BaseOffset=""4"" /></Items>
  </Variable>
  <Alarm Id=""5"" Description=""Overcurrent""><Items><Item DataType=""3"" IsHexadecimal=""False"" Description=""axis "" /></Items></Alarm>
</Project>");
            // Callers derive the folder from this path with Path.GetDirectoryName to place other
            // files beside it.
            return path;
        }
    }
}
