// Stands in for Xamarin.Essentials.MediaPicker, MediaPickerOptions and FileResult: there is no camera or gallery,
// so the photo taken or picked is the image file that the environment variable ELNOREX_MEDIA_PICKER_FILE names;
// when it names none, the user has cancelled (null), as the phone answers a cancelled pick.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MediaPicker
    {
        const string FileVariable = "ELNOREX_MEDIA_PICKER_FILE";

        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => pick();

        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => pick();

        static Task<FileResult> pick()
        {
            var file = Environment.GetEnvironmentVariable(FileVariable);
            return Task.FromResult(string.IsNullOrWhiteSpace(file) ? null : new FileResult(Path.GetFullPath(file)));
        }
    }

    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public class FileResult
    {
        readonly string _fullPath;

        public FileResult(string fullPath)
        {
            _fullPath = fullPath;
        }

        public string FileName => Path.GetFileName(_fullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(_fullPath));
    }
}
