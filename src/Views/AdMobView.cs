using Xamarin.Forms;

namespace NewsChannels.Views
{
    /// <summary>
    /// The ad banner's place on the page. The ad service is not part of this code, so nothing
    /// here loads ads; the view only holds its ad unit id.
    /// </summary>
    public class AdMobView : View
    {
        public static readonly BindableProperty AdUnitIdProperty =
            BindableProperty.Create(nameof(AdUnitId), typeof(string), typeof(AdMobView), string.Empty);

        public string AdUnitId
        {
            get => (string)GetValue(AdUnitIdProperty);
            set => SetValue(AdUnitIdProperty, value);
        }
    }
}
