// Stands in for the Android half of Xamarin.Essentials.Platform, as 002's MainActivity calls it. The activity,
// bundle and grant results are Android types (stubs/Android), so they come in as object/Array here.
// Nothing needs the activity, and no permission request ever waits for an answer (they answer at once).
using System;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(object activity, object bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Array grantResults)
        {
        }
    }
}
