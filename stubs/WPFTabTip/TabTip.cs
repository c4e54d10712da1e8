// Stand-in for the WPFTabTip on-screen keyboard: a device, so opening and closing it do nothing here.
namespace WPFTabTip
{
    public static class TabTip
    {
        public static void Open()
        {
        }

        public static void Close()
        {
        }
    }
}
