/*
 * Entry subclass with no added behavior, a distinct type for login input.
 */
using Xamarin.Forms;

namespace DemoMobileApp
{
    public class LoginEntry : Entry
    {

    }
}
