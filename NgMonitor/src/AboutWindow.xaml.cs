/*
 * Shows an about dialog that, once initialized, fills its labels with the running assembly's name
 * and version and its text box with the text VersionAttributeReader builds; OK closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NgMonitor.Services;
using System.Reflection;

namespace NgMonitor
{
	/// <summary>
	/// Logique d'interaction pour AboutWindow.xaml
	/// </summary>
	public partial class AboutWindow : Window
	{
		public AboutWindow()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Runs after InitializeComponent has created the named elements, so the labels and text
		/// box exist here.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			AssemblyName assembly = System.Reflection.Assembly.GetExecutingAssembly().GetName();

			lbAppName.Content = assembly.Name;
			lbAppVersion.Content = assembly.Version;

			this.tbVersions.Text = VersionAttributeReader.LoadVersionAttributes();
		}

		private void btnOk_Click(object sender, RoutedEventArgs e) {
			Close();
		}


	}
}
