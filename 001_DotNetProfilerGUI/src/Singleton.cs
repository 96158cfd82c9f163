/*
 * Gives one shared instance of each T, created once through its parameterless constructor by the
 * nested class's static field initializer; Instance returns it.
 */
namespace DotNetProfilerGUI {
    public class Singleton<T> where T : class, new() {
        protected Singleton() { }
        private sealed class SingletonCreator<S> where S : class, new()
        {
            private static readonly S instance = new S();
            public static S CreatorInstance { get { return instance; } }
        }
        public static T Instance { get { return SingletonCreator<T>.CreatorInstance; } }
    }
}
