/*
 * Public mutable static strings: an app page link, two itms-apps store links for user reviews and
 * the software listing, and an app id.
 */
using UnityEngine;

public static class AppURL {
	public static string URL = "https://itunes.apple.com/app/idYOUR_APP_ID?mt=8";
	public static string RATE_URL = "itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=YOUR_APP_ID";
	public static string NEW_VERSION_URL = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewSoftware?id=YOUR_APP_ID&mt=8";
	public static string appid = "YOUR_WX_APP_ID";
}
