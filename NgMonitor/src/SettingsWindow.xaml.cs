/*
 * Dialog that, once initialized, lists in lvInfo the debugger settings info held by the shared
 * NgMonitorServices instance. OK only closes it, without setting a DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Velrazo.Debug.Data;

using NgMonitor.Services;
using NgMonitor.Controls;

namespace NgMonitor
{
	/// <summary>
	/// Logique d'interaction pour SettingsWindow.xaml
	/// </summary>
	public partial class SettingsWindow : Window
	{
		public SettingsWindow()
		{
			this.InitializeComponent();
		}

		protected override void OnInitialized(EventArgs e) {
			base.OnInitialized(e);

			this.lvInfo.ItemsSource = NgMonitorServices.Instance.Debugger.Settings.SettingsInfo;
		}

		private void btnOk_Click(object sender, RoutedEventArgs e) {
			Close();
		}

	}
}
