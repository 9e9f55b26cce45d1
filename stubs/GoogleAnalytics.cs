// Stand-in for the analytics plug-in: screens are logged to the console, nothing is sent.
public class GoogleAnalytics {
	public static GoogleAnalytics instance = new GoogleAnalytics();

	public void LogScreen(string title) {
		System.Console.WriteLine("[analytics] Screen: " + title);
	}
}
