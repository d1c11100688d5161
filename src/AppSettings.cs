namespace Acoustics {
    using App.Localization;

    /// <summary>
    /// Settings
    /// </summary>
	[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.4.0.0")]
	internal sealed class AppSettings : global::System.Configuration.ApplicationSettingsBase {
		
		private static AppSettings defaultInstance = (AppSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new AppSettings()));
		
		public static AppSettings Default {
			get {
				return defaultInstance;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
    	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    	[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string LastCardPath {
            get {
            	return (string)this[StringResources.GetText213()];
            }
            set {
            	this[StringResources.GetText213()] = value;
            }
        }
		
		[global::System.Configuration.UserScopedSettingAttribute()]
    	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    	[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string LastSamplePath {
            get {
            	return (string)this[StringResources.GetText214()];
            }
            set {
            	this[StringResources.GetText214()] = value;
            }
        }
		
		[global::System.Configuration.UserScopedSettingAttribute()]
    	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    	[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string LastImagePath {
            get {
            	return (string)this[StringResources.GetText215()];
            }
            set {
            	this[StringResources.GetText215()] = value;
            }
        }
		
		private void SettingChangingEventHandler(object sender, System.Configuration.SettingChangingEventArgs e) {
        }
		
		private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e) {
        }
	}
}
