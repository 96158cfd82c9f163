using ProjectModel.BL;

namespace ExclusionUtility
{
    /// <summary>
    /// Runs first in Main: creates the project model that ExclusionTreeManager then gets with
    /// ApiFactory.GetInstance.
    /// </summary>
    static class AppInitializer
    {
        public static void Initialize()
        {
            ApiFactory.CreateInstance();
        }
    }
}
