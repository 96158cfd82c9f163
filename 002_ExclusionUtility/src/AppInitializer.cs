using ProjectModel.BL;

namespace ExclusionUtility
{
    /// <summary>
    /// Runs first in Main: creates the one shared project that ExclusionTreeManager then gets with
    /// ApiFactory.GetInstance.
    /// </summary>
    static class AppInitializer
    {
        public static void Initialize()
        {
            ApiFactory.GetInstance();
        }
    }
}
