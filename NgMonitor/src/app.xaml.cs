/*
 * Handles startup. A -inst or -uninst argument records or removes the executable's location under
 * the current user's registry, then shuts down before any services exist. Otherwise the shared
 * NgMonitorServices instance is kept and, when an argument is given, initialized with the base
 * directory and the first argument.
 */
using Microsoft.Win32;
using System;
using System.Data;
using System.Linq;
using System.Runtime;
using System.Windows;
using NgMonitor.Services;
using System.IO;
using System.Reflection;

namespace NgMonitor
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		//--- PROPERTY --------------------------------------------------
		public NgMonitorServices Services { get; private set; }
		//---------------------------------------------------------------


		//--- EVENT -----------------------------------------------------
		protected override void OnStartup(StartupEventArgs e) {
			base.OnStartup(e);

			// Path of the executable
			string appPath = System.AppDomain.CurrentDomain.BaseDirectory;

			// Directory given on the command line
			string targetDirectory = string.Empty;

			string assemblyCode = Assembly.GetExecutingAssembly().CodeBase;

			// Check for command-line arguments
			if (e.Args.Length > 0) {

				// Store the directory of the first argument
				if ( ! string.IsNullOrEmpty(e.Args[0]) ) {
					targetDirectory = System.IO.Path.GetDirectoryName(e.Args[0]);
				}

				// Contains looks at every argument, and -inst is checked before -uninst. The
				// return is needed because Shutdown does not end this method.
				if(e.Args.Contains("-inst")) {
					RegistrySuiteData(assemblyCode);
					this.Shutdown();
					return;
				}

				if(e.Args.Contains("-uninst")) {
					UnregistrySuiteData(assemblyCode);
					this.Shutdown();
					return;
				}

			}

			this.Services = NgMonitorServices.Instance;

			if (e.Args.Length > 0) {
				this.Services.Initialize(appPath, e.Args[0]);
			}
		}

		/// <summary>
		/// Sets the key's default value to the path and ORs 1 into Flags, keeping the other bits,
		/// so a stored 4 becomes 5. Any exception is swallowed, and finally closes the key.
		/// </summary>
		private void RegistrySuiteData(string appPath) {
			RegistryKey key = null;
			try {
				key = Registry.CurrentUser.CreateSubKey(@"Software\Velrazo\NgMonitor");
				if (key == null)
					return;

				key.SetValue("", appPath);

				int flags = 0;
				object objFlags = key.GetValue("Flags");
				if (objFlags == null) {
					flags = 1;
				}
				else {
					flags = (int)objFlags;
					flags |= 1;
				}

				key.SetValue("Flags", flags);
			}
			catch {
				
			}
			finally {
				if (key != null)
					key.Close();
			}
		}

		/// <summary>
		/// Example: Flags 5 is rewritten as 4, while a Flags of 1, or no value at all, clears to 0
		/// and deletes the whole key.
		/// </summary>
		private void UnregistrySuiteData(string appPath) {
			RegistryKey key = null;
			try {
				key = Registry.CurrentUser.OpenSubKey(@"Software\Velrazo\NgMonitor", true);
				if (key == null)
					return;

				// Bit 1 of Flags is cleared, keeping the other bits; with no bit left the key goes.
				int flags = 0;
				object objFlags = key.GetValue("Flags");
				if (objFlags != null)
					flags = (int)objFlags;
				flags &= ~1;

				if (flags != 0) {
					key.SetValue("Flags", flags);
					return;
				}

				// Closing and nulling the handle first keeps finally from closing it again after
				// the delete.
				key.Close();
				key = null;
				Registry.CurrentUser.DeleteSubKeyTree(@"Software\Velrazo\NgMonitor");
			}
			catch {
				
			}
			finally {
				if (key != null)
					key.Close();
			}
		}
		//---------------------------------------------------------------
	}
}
