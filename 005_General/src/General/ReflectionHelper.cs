namespace General
{
    public class ReflectionHelper
    {
        public static string GetPathValue(object obj, string path)
        {
            return "Hello World";
        }
    }
}
