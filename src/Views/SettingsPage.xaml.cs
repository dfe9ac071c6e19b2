/*
 * Code-behind for the settings page; the constructor only loads its XAML-compiled layout.
 */
using NewsChannels.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsChannels.Views
	{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage
		{
		public SettingsPage()
			{
			InitializeComponent();
			}
		}
	}
