// Stand-in for App42's storage queries: QueryBuilder, Query, Operator, OrderByType.
using System;
using System.Globalization;
using System.Text.Json;

namespace com.shephertz.app42.paas.sdk.csharp.storage {
	public enum Operator {
		EQUALS,
		AND
	}

	public static class OrderByType {
		public const string ASCENDING = "ASCENDING";
		public const string DESCENDING = "DESCENDING";
	}

	public class Query {
		internal readonly Func<JsonElement, bool> matches;

		internal Query(Func<JsonElement, bool> matches) {
			this.matches = matches;
		}
	}

	public static class QueryBuilder {
		public static Query Build(string key, object value, Operator op) {
			// This stub accepts only EQUALS and throws ArgumentException otherwise, whereas App42
			// also takes comparison operators such as LIKE or GREATER_THAN.
			if (op != Operator.EQUALS) throw new ArgumentException("Not a field operator: " + op);
			string text = Convert.ToString(value, CultureInfo.InvariantCulture);
			return new Query(doc => {
				JsonElement field;
				return doc.TryGetProperty(key, out field) && Text(field) == text;
			});
		}

		public static Query CompoundOperator(Query q1, Operator op, Query q2) {
			if (op != Operator.AND) throw new ArgumentException("Not a compound operator: " + op);
			return new Query(doc => q1.matches(doc) && q2.matches(doc));
		}

		internal static string Text(JsonElement field) {
			return field.ValueKind == JsonValueKind.String ? field.GetString() : field.GetRawText();
		}
	}
}
