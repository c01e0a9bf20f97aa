/*
 * Empty subclasses of Xamarin.Forms controls that add no behavior of their own and serve only as
 * distinct types.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DemoMobileApp
{
    public class CustomButton : Button
    {

    }
    public class CustomEditor : Editor
    {

    }

    public class CustomListView : ListView
    {
       
    }

    public class AdControlView : View
    {

    }

    public class CustomViewCell : ViewCell
    {

    }
}
