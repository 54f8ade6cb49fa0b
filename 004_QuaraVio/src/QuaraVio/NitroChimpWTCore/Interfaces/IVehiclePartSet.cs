/*
 * Part set as string arrays: reference point names, prefab paths, bundle paths.
 */
namespace QuaraVio.NitroChimpWTCore.Interfaces
{
	public interface IVehiclePartSet
    {
        string[] PartsReferencePointNames { get; set; }
        string[] PartsPrefabsAbsolutePaths { get; set; }
        string[] PartsBundlesAbsolutePaths { get; set; }
    }
}
