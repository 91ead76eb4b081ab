// Stand-in of the Android host (not Android itself): the Java.Lang types that the app calls.
namespace Java.Lang
{
    public class Object
    {
    }

    public static class JavaSystem
    {
        /// <summary>Ends the app's run on the device; like Java's System.exit it does not return.</summary>
        public static void Exit(int status)
        {
            throw new Android.Device.AppExit(status);
        }
    }
}
