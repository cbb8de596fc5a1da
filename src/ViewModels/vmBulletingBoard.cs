/*
 * Static holder, shared by the whole process, for a bulletin's version, message text, background
 * colour, text colour and two flags. Every property simply reads or writes its backing field with
 * no checks or conversion.
 */
namespace Zodiac.ViewModels
{
    public static class vmBulletingBoard
    {
        private static string _colVersion = string.Empty;
        private static string _colMessage = string.Empty;
        private static string _colBackgroundColor = string.Empty;
        private static string _colTextColor = string.Empty;
        /// <summary>
        /// Both flags start false and the four strings start empty until something assigns them.
        /// </summary>
        private static bool _colModal = false;
        private static bool _colShowUpdate = false;
        public static string colVersion
        {
            get { return _colVersion; }
            set { _colVersion = value; }
        }
        public static string colMessage
        {
            get { return _colMessage; }
            set { _colMessage = value; }
        }
        public static string colBackgroundColor
        {
            get { return _colBackgroundColor; }
            set { _colBackgroundColor = value; }
        }
        public static string colTextColor
        {
            get { return _colTextColor; }
            set { _colTextColor = value; }
        }
        public static bool colModal
        {
            get { return _colModal; }
            set { _colModal = value; }
        }
        public static bool colShowUpdate
        {
            get { return _colShowUpdate; }
            set { _colShowUpdate = value; }
        }
    }
}
