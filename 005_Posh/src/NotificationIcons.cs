/*
 * Holds constant icon strings for error, warning, information and question notifications.
 */
namespace Posh
{
    public static class NotificationIcons
    {
        public const string Error = "&#xe11d;";
        public const string Warning = "&#xe403;";
        public const string Information = "&#xe401;";
        public const string Question = "&#xe402;";
    }
}
