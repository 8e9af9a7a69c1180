/*
 * Pairs a setting name with its string value; both can be changed after construction.
 */
namespace Velrazo.Debug.Data
{
  public class SettingData
  {
    public SettingData(string name, string val)
    {
      Name = name;
      Value = val;
    }

    public string Name { get; set; }
    public string Value { get; set; }
  }
}
