// Stand-in for the Unity Ads service: a rewarded video is always ready and is watched to the end.
using System;

namespace UnityEngine.Advertisements {

	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {

		public static bool IsReady(string placement) {
			return true;
		}

		// The result is reported at once, before Show returns.
		public static void Show(string placement, ShowOptions options) {
			Debug.Log("Advertisement: " + placement + " shown and watched to the end");
			if (options != null && options.resultCallback != null) {
				options.resultCallback(ShowResult.Finished);
			}
		}
	}
}
