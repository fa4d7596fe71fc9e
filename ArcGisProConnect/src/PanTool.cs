/*
 * A ribbon button that asks the module to invoke the tool named by ToolName, handing any exception
 * to the module. It is enabled only while the module's LoginStatus is true.
 */
using System;
using ArcGIS.Desktop.Framework.Contracts;

namespace ArcGis_Pro_Connect
{
  public class PanTool : Button
  {
    public const string ToolName = "PanTool";

    private readonly IJallenexModule module;

    public PanTool()
    {
      module = JallenexModule.Current;
    }

    /// <summary>
    /// Selected reads and writes the button's checked state.
    /// </summary>
    public bool Selected { get => this.IsChecked; set => this.IsChecked = value; }

    protected override void OnClick()
    {
      try
      {
        module.InvokeTool(ToolName);
      }
      catch (Exception e)
      {
        module.ProcessUnhandledException(e);
      }
    }

    protected override void OnUpdate()
    {
      this.Enabled = module.LoginStatus;
    }
  }
}
