/*
 * A fixed set of named logger identities: the private constructor limits instances to the two
 * static fields, and ToString yields the name.
 */
namespace ArcGis_Pro_Connect
{
  public class LoggerName
  {
    private string name;

    private LoggerName(string name)
    {
      this.name = name;
    }

    public override string ToString()
    {
      return this.name;
    }

    public static LoggerName ExtensionLogger = new LoggerName("ExtensionLogger");

    public static LoggerName AuxiliaryLogger = new LoggerName("AuxiliaryLogger");
  }
}
