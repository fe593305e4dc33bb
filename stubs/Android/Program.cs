// Stands in for Android starting the app: the program entry of an Android head run here.
internal static class Program
{
    private static void Main() => AndroidStandIn.Launcher.Run(typeof(Program).Assembly);
}
