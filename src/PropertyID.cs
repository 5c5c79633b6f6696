/// <summary>
/// Property id strings matched against item and group property lists. MARKER holds "doubleMark" and
/// BANNER_INFO holds "marker", so their values don't follow their names.
/// </summary>
public class PropertyID
{
	public const string TITLE = "title";
	public const string DESCRIPTION = "description";
	public const string PRICE = "price";
	public const string IMAGE = "image";
	public const string MARKER = "doubleMark";
	public const string PACK_IMAGE = "packImage";
	public const string IS_FULL_PACK = "isFullPack";
	public const string USE_THUMBNAILS = "useThumbnails";
	public const string BANNER_INFO = "marker";
	public const string MARKER_POPULAR_ITEM = "markerPopular";
	public const string MARKER_BEST_VALUE_ITEM = "markerBest";
	public const string MARKER_FREE_VALUE_ITEM = "markerFree";
}
