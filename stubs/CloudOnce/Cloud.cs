// Stand-in for CloudOnce's Cloud (Trollpants Game Studio): the entry to the cloud provider of the platform (Google Play here).
using Trollpants.CloudOnce.Internal.Providers;

namespace Trollpants.CloudOnce {
	public enum PersistenceType {
		Latest
	}

	public static class Cloud {
		public static GooglePlayGamesCloudProvider Provider {
			get { return GooglePlayGamesCloudProvider.Instance; }
		}
	}
}
