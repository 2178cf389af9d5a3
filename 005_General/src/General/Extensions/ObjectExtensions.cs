using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;

namespace General.Extensions
{
	public static class ObjectExtensions
	{
		public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
		{
			foreach(var item in items)
			{
				collection.Add(item);
			}
		}

		/// <summary>
		/// Splits the items into lists of size elements; the last one holds the rest.
		/// </summary>
		public static IEnumerable<List<T>> Chunk<T>(this IEnumerable<T> items, int size)
		{
			var chunk = new List<T>(size);
			foreach(var item in items)
			{
				chunk.Add(item);
				if(chunk.Count == size)
				{
					yield return chunk;
					chunk = new List<T>(size);
				}
			}

			if(chunk.Count > 0)
			{
				yield return chunk;
			}
		}

		/// <summary>
		/// Parses a number written with ',' or '.' as decimal separator; text that is no number gives 0.
		/// </summary>
		public static double SafeParse(this string value)
		{
			double result;
			return double.TryParse(value?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
		}

		/// <summary>
		/// The name of the property the expression reads, e.g. this.PropertyName(() => Competition) gives "Competition".
		/// </summary>
		public static string PropertyName<T>(this object owner, Expression<Func<T>> property)
		{
			var body = property.Body as UnaryExpression;
			return ((MemberExpression)(body != null ? body.Operand : property.Body)).Member.Name;
		}
	}
}
