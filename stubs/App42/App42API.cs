// Stand-in for the App42 cloud SDK (ShepHertz) entry: App42API, App42Log, App42Exception, App42CallBack.
using System;
using com.shephertz.app42.paas.sdk.csharp.storage;

namespace com.shephertz.app42.paas.sdk.csharp {
	public interface App42CallBack {
		void OnSuccess(object response);
		void OnException(Exception e);
	}

	public class App42Exception : Exception {
		private readonly int httpErrorCode;
		private readonly int appErrorCode;

		public App42Exception(string message, int httpErrorCode, int appErrorCode) : base(message) {
			this.httpErrorCode = httpErrorCode;
			this.appErrorCode = appErrorCode;
		}

		public int GetHttpErrorCode() {
			return httpErrorCode;
		}

		public int GetAppErrorCode() {
			return appErrorCode;
		}
	}

	public static class App42Log {
		internal static bool debug;

		/// <summary>
		/// In this stub SetDebug only stores the flag, whereas App42's SDK turns on logging of its
		/// requests and responses.
		/// </summary>
		public static void SetDebug(bool on) {
			debug = on;
		}
	}

	public static class App42API {
		// The storage is in this process, so the keys are not checked by anybody.
		public static void Initialize(string apiKey, string secretKey) {
		}

		public static StorageService BuildStorageService() {
			return new StorageService();
		}
	}
}

namespace com.shephertz.app42.paas.sdk.csharp.user {
	public class UserService {
	}
}

namespace com.shephertz.app42.paas.sdk.csharp.shoppingCart {
	public class CartService {
	}
}

namespace com.shephertz.app42.paas.sdk.csharp.timer_scheduler {
	public class TimerService {
	}
}

namespace com.shephertz.app42.gaming.multiplayer.client.events {
	public class ConnectEvent {
	}
}
