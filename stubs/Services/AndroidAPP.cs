// Stand-in for the AndroidAPP device id plug-in (Android Java bridge): there is no device here,
// so the device id is a plain fixed value.
public static class AndroidAPP
{
	public static string android_ID = "0000000000000000";
}
