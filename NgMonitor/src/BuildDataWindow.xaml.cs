/*
 * Modal dialog for editing a MonitorBuilderSettings object. The caller sets Settings, which
 * becomes grData's data context so its bindings edit that object. The caller then reads
 * DialogResult, which is true from OK and false from Cancel.
 */
using NgMonitor.Builder;
using NgMonitor.Controls;
using NgMonitor.Services;

using Velrazo.Debug.Data;

using System.Windows;
using System.Windows.Controls;

namespace NgMonitor
{
	/// <summary>
	/// Logique d'interaction pour BuildDataWindow.xaml
	/// </summary>
	public partial class BuildDataWindow : Window
	{
		public MonitorBuilderSettings Settings {
			get { return this.grData.DataContext as MonitorBuilderSettings; }
			set { this.grData.DataContext = value; }
		}

		public BuildDataWindow()
		{
			this.InitializeComponent();
		}

		private void btnOk_Click(object sender, RoutedEventArgs e) {
			this.DialogResult = true;
			Close();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e) {
			this.DialogResult = false;
			Close();
		}

	}
}
