namespace General
{
    public class ReflectionHelper
    {
        /// <summary>
        /// Returns the text of the value at a property path such as "Couple.NiceName", or null when
        /// an object on the way is null.
        /// </summary>
        public static string GetPathValue(object obj, string path)
        {
            foreach (var name in path.Split('.'))
            {
                if (obj == null)
                {
                    return null;
                }

                obj = obj.GetType().GetProperty(name).GetValue(obj, null);
            }

            return obj?.ToString();
        }
    }
}
