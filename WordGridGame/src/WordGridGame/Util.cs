/*
 * Wraps a struct value in a Nullable of the same type.
 */
namespace WordGridGame {
    public static class Util {
        public static T? nullable<T>(T value) where T : struct {
            return new T?(value);
        }
    }
}
