/*
 * Formats two integers as "a/b", so ASlashB(3, 5) returns "3/5".
 */
namespace MivaNia.Util {
    public static class StringUtil {

        public static string ASlashB(int a, int b) {
            return a + "/" + b;
        }
    }
}
