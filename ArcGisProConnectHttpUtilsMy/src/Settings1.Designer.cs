using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Configuration;
using System.CodeDom.Compiler;
using Microsoft.VisualBasic.CompilerServices;

namespace ArcGis_Pro_Connect.HttpUtils.My
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.5.0.0")]
    internal sealed class Settings1 : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings1 defaultInstance = (Settings1)global::System.Configuration.SettingsBase.Synchronized(new Settings1());

        public Settings1()
            : base()
        {
        }

        public static Settings1 Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("True")]
        public bool UpgradeNeeded
        {
            get { return Conversions.ToBoolean(this["UpgradeNeeded"]); }

            set { this["UpgradeNeeded"] = value; }
        }
    }
}
