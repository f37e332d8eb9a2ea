/*
 * Every XAML file of the app is compiled at build time (XamlC): a page whose markup names a type,
 * property, event handler or static member that does not exist fails the build instead of failing
 * when the page is first opened. A class that sets its own XamlCompilation attribute keeps it.
 */
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
