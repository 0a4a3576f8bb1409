/*
 * Lazily loads a shared settings asset holding an AxisType input, falling back to a new in-memory
 * instance when no asset is found.
 */
using UnityEngine;

public class ZombeesNativeSettings : ScriptableObject
{
	public const string VERSION_NUMBER = "1.0";

	private static ZombeesNativeSettings instance = null;
	private const string ZombeesNativeAssetName = "ZombeesNativeSettings";
	private const string ZombeesNativePath = "Extensions/ZombeesNative/Resources";
	private const string ZombeesNativeAssetExtension = ".asset";

    public AxisType Input;

	public static ZombeesNativeSettings Instance {
		get {
			if (instance == null) {
				// Loads by name without extension from any Resources folder; the as cast gives
				// null if the asset is missing or not this type.
				instance = Resources.Load (ZombeesNativeAssetName) as ZombeesNativeSettings;
				if (instance == null) {
                    // This fallback is not saved as an asset, so Input keeps its default value.
                    instance = CreateInstance<ZombeesNativeSettings>();
				}
			}
			return instance;
		}
	}
}
