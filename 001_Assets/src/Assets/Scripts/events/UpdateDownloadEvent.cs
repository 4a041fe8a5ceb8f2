/*
 * Tagged UPDATE_DOWNLOAD, it reports one asset type's download counts, a progress value (default
 * 0) and a cached flag (default false).
 */
namespace com.pellano.slingo.events
{
	public class UpdateDownloadEvent: BaseEvent
	{
		
		public UpdateDownloadEvent(AssetBundleType assetType, int downloadCount, int totalCount, float downloadProgress = 0f, bool assetCached = false)
		{
			type = SlingoEventType.UPDATE_DOWNLOAD;
			
			AssetType = assetType;
			TotalCount = totalCount;
			CompleteCount = downloadCount;
			Progress = downloadProgress;
			AssetCached = assetCached;
		}
		
		public AssetBundleType AssetType { get; private set; }
		/// <summary>
		/// The int counts are stored as floats, so CompleteCount / TotalCount with 3 and 4 gives
		/// 0.75, not 0.
		/// </summary>
		public float CompleteCount { get; private set; }
		public float TotalCount { get; private set; }
		public float Progress { get; private set; }
		public bool AssetCached { get; private set; }
	}
}
