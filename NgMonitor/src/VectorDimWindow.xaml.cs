/*
 * Dialog for entering a Start and End integer pair. The window is its own data context, so its
 * bindings read and write these properties. DialogResult tells the caller whether OK or Cancel
 * closed it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NgMonitor
{
	/// <summary>
	/// Logique d'interaction pour VectorDimWindow.xaml
	/// </summary>
	public partial class VectorDimWindow : Window
	{
		public int Start { get; set; }

		public int End { get; set; }

		public VectorDimWindow()
		{
			this.InitializeComponent();
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			this.DataContext = this;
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
