// Stand-in for FullSerializer's fsSerializer: turns objects into an fsData JSON tree and back, by reflection, in
// FullSerializer's shape: public fields, [SerializeField] fields and auto-properties with a setter; enums by name;
// dictionaries with string or enum keys as objects, other dictionaries as [{"Key":..,"Value":..}]; a value whose
// type differs from the declared one carries "$type" (and "$content" when it is not an object).
// The processor named by a type's (or a base type's) [fsObject] attribute has its hooks called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
	public class fsSerializer
	{
		const string TypeKey = "$type";
		const string ContentKey = "$content";

		static readonly Dictionary<Type, fsObjectProcessor> processors = new Dictionary<Type, fsObjectProcessor>();
		static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

		public fsResult TrySerialize<T>(T instance, out fsData data)
		{
			return TrySerialize(typeof(T), instance, out data);
		}

		public fsResult TrySerialize(Type storageType, object instance, out fsData data)
		{
			fsResult result = fsResult.Success;
			try
			{
				data = new fsData(Write(storageType, instance, ref result));
			}
			catch (Exception e)
			{
				data = null;
				result.Merge(fsResult.Fail(e.Message));
			}
			return result;
		}

		public fsResult TryDeserialize<T>(fsData data, ref T instance)
		{
			object boxed = instance;
			fsResult result = TryDeserialize(data, typeof(T), ref boxed);
			if (result.Succeeded)
			{
				instance = (T)boxed;
			}
			return result;
		}

		public fsResult TryDeserialize(fsData data, Type storageType, ref object instance)
		{
			fsResult result = fsResult.Success;
			if (data == null)
			{
				return fsResult.Fail("No data");
			}
			try
			{
				instance = Read(data.token, storageType, instance, ref result);
			}
			catch (Exception e)
			{
				result.Merge(fsResult.Fail(e.Message));
			}
			return result;
		}

		// ---- writing ----

		JToken Write(Type storageType, object value, ref fsResult result)
		{
			if (value == null)
			{
				return JValue.CreateNull();
			}
			Type type = value.GetType();
			fsObjectProcessor processor = GetProcessor(type);
			if (processor != null)
			{
				processor.OnBeforeSerialize(storageType, value);
			}

			JToken token = WriteValue(type, value, ref result);

			if (type != storageType && Nullable.GetUnderlyingType(storageType) != type)
			{
				JObject wrapped = token as JObject;
				if (wrapped == null)
				{
					wrapped = new JObject();
					wrapped[ContentKey] = token;
				}
				wrapped.AddFirst(new JProperty(TypeKey, type.FullName));
				token = wrapped;
			}

			if (processor != null)
			{
				fsData data = new fsData(token);
				processor.OnAfterSerialize(storageType, value, ref data);
				token = data.token;
			}
			return token;
		}

		JToken WriteValue(Type type, object value, ref fsResult result)
		{
			if (type == typeof(string))
			{
				return new JValue((string)value);
			}
			if (type == typeof(char))
			{
				return new JValue(value.ToString());
			}
			if (type == typeof(bool))
			{
				return new JValue((bool)value);
			}
			if (type.IsEnum)
			{
				return new JValue(value.ToString().Replace(", ", "|"));
			}
			if (type == typeof(float))
			{
				float f = (float)value;
				if (float.IsNaN(f) || float.IsInfinity(f))
				{
					return new JValue((double)f);
				}
				return new JValue((double)(decimal)f);
			}
			if (type == typeof(double) || type == typeof(decimal))
			{
				return new JValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
			}
			if (type.IsPrimitive)
			{
				return new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			if (type == typeof(DateTime))
			{
				return new JValue(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
			}
			if (type == typeof(DateTimeOffset))
			{
				return new JValue(((DateTimeOffset)value).ToString("o", CultureInfo.InvariantCulture));
			}
			if (type == typeof(TimeSpan))
			{
				return new JValue(((TimeSpan)value).ToString("c", CultureInfo.InvariantCulture));
			}
			if (type == typeof(Guid))
			{
				return new JValue(value.ToString());
			}
			if (type == typeof(Type))
			{
				return new JValue(((Type)value).FullName);
			}

			Type keyType, valueType;
			if (GetDictionaryTypes(type, out keyType, out valueType))
			{
				IDictionary dict = (IDictionary)value;
				bool keysAsNames = keyType == typeof(string) || keyType.IsEnum;
				if (keysAsNames)
				{
					JObject obj = new JObject();
					foreach (DictionaryEntry entry in dict)
					{
						obj[WriteValue(keyType, entry.Key, ref result).ToString()] = Write(valueType, entry.Value, ref result);
					}
					return obj;
				}
				JArray pairs = new JArray();
				foreach (DictionaryEntry entry in dict)
				{
					JObject pair = new JObject();
					pair["Key"] = Write(keyType, entry.Key, ref result);
					pair["Value"] = Write(valueType, entry.Value, ref result);
					pairs.Add(pair);
				}
				return pairs;
			}

			Type elementType = GetElementType(type);
			if (elementType != null)
			{
				JArray array = new JArray();
				foreach (object item in (IEnumerable)value)
				{
					array.Add(Write(elementType, item, ref result));
				}
				return array;
			}

			JObject members = new JObject();
			foreach (MemberInfo member in GetMembers(type))
			{
				FieldInfo field = member as FieldInfo;
				PropertyInfo property = member as PropertyInfo;
				Type memberType = field != null ? field.FieldType : property.PropertyType;
				object memberValue = field != null ? field.GetValue(value) : property.GetValue(value, null);
				members[member.Name] = Write(memberType, memberValue, ref result);
			}
			return members;
		}

		// ---- reading ----

		object Read(JToken token, Type storageType, object existing, ref fsResult result)
		{
			Type type = storageType;
			JObject obj = token as JObject;
			if (obj != null && obj[TypeKey] != null && obj[TypeKey].Type == JTokenType.String)
			{
				string typeName = (string)obj[TypeKey];
				Type named = FindType(typeName);
				if (named == null)
				{
					result.AddMessage("Unable to find type " + typeName);
				}
				else if (!storageType.IsAssignableFrom(named) && Nullable.GetUnderlyingType(storageType) != named)
				{
					result.AddMessage("Ignoring type specifier " + typeName + ": it is not a " + storageType);
				}
				else
				{
					type = named;
				}
				obj = new JObject(obj);
				obj.Remove(TypeKey);
				token = obj[ContentKey] != null ? obj[ContentKey] : obj;
			}
			if (Nullable.GetUnderlyingType(type) != null)
			{
				type = Nullable.GetUnderlyingType(type);
			}

			fsObjectProcessor processor = GetProcessor(type);
			if (processor != null)
			{
				fsData data = new fsData(token);
				processor.OnBeforeDeserialize(storageType, ref data);
				token = data.token;
			}

			if (token.Type == JTokenType.Null)
			{
				return null;
			}

			object value = ReadValue(token, type, existing != null && existing.GetType() == type ? existing : null, ref result);

			if (processor != null)
			{
				processor.OnAfterDeserialize(storageType, value);
			}
			return value;
		}

		object ReadValue(JToken token, Type type, object existing, ref fsResult result)
		{
			if (type == typeof(object))
			{
				switch (token.Type)
				{
				case JTokenType.Object:
					type = typeof(Dictionary<string, object>);
					break;
				case JTokenType.Array:
					type = typeof(List<object>);
					break;
				default:
					return ((JValue)token).Value;
				}
			}
			if (type == typeof(string))
			{
				return (string)token;
			}
			if (type == typeof(char))
			{
				string s = (string)token;
				return string.IsNullOrEmpty(s) ? '\0' : s[0];
			}
			if (type == typeof(bool))
			{
				return (bool)token;
			}
			if (type.IsEnum)
			{
				if (token.Type == JTokenType.Integer)
				{
					return Enum.ToObject(type, (long)token);
				}
				return Enum.Parse(type, ((string)token).Replace("|", ","));
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				return Convert.ChangeType(((JValue)token).Value, type, CultureInfo.InvariantCulture);
			}
			if (type == typeof(DateTime))
			{
				return DateTime.Parse((string)token, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			}
			if (type == typeof(DateTimeOffset))
			{
				return DateTimeOffset.Parse((string)token, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			}
			if (type == typeof(TimeSpan))
			{
				return TimeSpan.Parse((string)token, CultureInfo.InvariantCulture);
			}
			if (type == typeof(Guid))
			{
				return new Guid((string)token);
			}
			if (type == typeof(Type))
			{
				return FindType((string)token);
			}

			Type keyType, valueType;
			if (GetDictionaryTypes(type, out keyType, out valueType))
			{
				IDictionary dict = (IDictionary)(existing ?? CreateInstance(type));
				dict.Clear();
				if (token.Type == JTokenType.Object)
				{
					foreach (JProperty property in ((JObject)token).Properties())
					{
						object key = ReadValue(new JValue(property.Name), keyType, null, ref result);
						dict[key] = Read(property.Value, valueType, null, ref result);
					}
				}
				else
				{
					foreach (JToken pair in (JArray)token)
					{
						object key = Read(pair["Key"], keyType, null, ref result);
						dict[key] = Read(pair["Value"] ?? JValue.CreateNull(), valueType, null, ref result);
					}
				}
				return dict;
			}

			Type elementType = GetElementType(type);
			if (elementType != null)
			{
				JArray array = (JArray)token;
				if (type.IsArray)
				{
					Array items = Array.CreateInstance(elementType, array.Count);
					for (int i = 0; i < array.Count; i++)
					{
						items.SetValue(Read(array[i], elementType, null, ref result), i);
					}
					return items;
				}
				object collection = existing ?? CreateInstance(type);
				MethodInfo clear = type.GetMethod("Clear", Type.EmptyTypes);
				MethodInfo add = type.GetMethod("Add", new Type[] { elementType });
				if (clear != null)
				{
					clear.Invoke(collection, null);
				}
				foreach (JToken item in array)
				{
					add.Invoke(collection, new object[] { Read(item, elementType, null, ref result) });
				}
				return collection;
			}

			object instance = existing ?? CreateInstance(type);
			JObject members = (JObject)token;
			foreach (MemberInfo member in GetMembers(type))
			{
				JToken memberToken = members[member.Name];
				if (memberToken == null)
				{
					continue;
				}
				FieldInfo field = member as FieldInfo;
				PropertyInfo property = member as PropertyInfo;
				if (field != null)
				{
					field.SetValue(instance, Read(memberToken, field.FieldType, field.GetValue(instance), ref result));
				}
				else
				{
					property.SetValue(instance, Read(memberToken, property.PropertyType, property.GetValue(instance, null), ref result), null);
				}
			}
			return instance;
		}

		// ---- reflection helpers ----

		static object CreateInstance(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		static bool GetDictionaryTypes(Type type, out Type keyType, out Type valueType)
		{
			keyType = valueType = null;
			if (!typeof(IDictionary).IsAssignableFrom(type))
			{
				return false;
			}
			Type generic = type.GetInterfaces().Concat(new Type[] { type })
				.FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IDictionary<,>));
			if (generic != null)
			{
				keyType = generic.GetGenericArguments()[0];
				valueType = generic.GetGenericArguments()[1];
			}
			else
			{
				keyType = valueType = typeof(object);
			}
			return true;
		}

		static Type GetElementType(Type type)
		{
			if (type.IsArray)
			{
				return type.GetElementType();
			}
			if (!typeof(IEnumerable).IsAssignableFrom(type))
			{
				return null;
			}
			Type generic = type.GetInterfaces().Concat(new Type[] { type })
				.FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ICollection<>));
			if (generic != null)
			{
				return generic.GetGenericArguments()[0];
			}
			if (typeof(IList).IsAssignableFrom(type))
			{
				return typeof(object);
			}
			return null;
		}

		static IEnumerable<MemberInfo> GetMembers(Type type)
		{
			List<MemberInfo> members = new List<MemberInfo>();
			HashSet<string> names = new HashSet<string>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsDefined(typeof(CompilerGeneratedAttribute), false))
					{
						continue;
					}
					if ((field.IsPublic || HasAttribute(field, "SerializeField")) && names.Add(field.Name))
					{
						members.Add(field);
					}
				}
				foreach (PropertyInfo property in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					MethodInfo getter = property.GetGetMethod(true);
					if (getter == null || property.GetSetMethod(true) == null || property.GetIndexParameters().Length > 0)
					{
						continue;
					}
					bool isAuto = t.GetField("<" + property.Name + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic) != null;
					if (((getter.IsPublic && isAuto) || HasAttribute(property, "SerializeField")) && names.Add(property.Name))
					{
						members.Add(property);
					}
				}
			}
			return members;
		}

		static bool HasAttribute(MemberInfo member, string name)
		{
			foreach (object attribute in member.GetCustomAttributes(true))
			{
				string attributeName = attribute.GetType().Name;
				if (attributeName == name || attributeName == name + "Attribute")
				{
					return true;
				}
			}
			return false;
		}

		static fsObjectProcessor GetProcessor(Type type)
		{
			lock (processors)
			{
				fsObjectProcessor processor;
				if (!processors.TryGetValue(type, out processor))
				{
					fsObjectAttribute attribute = (fsObjectAttribute)Attribute.GetCustomAttribute(type, typeof(fsObjectAttribute), true);
					if (attribute != null && attribute.Processor != null)
					{
						processor = (fsObjectProcessor)Activator.CreateInstance(attribute.Processor);
					}
					processors[type] = processor;
				}
				return processor;
			}
		}

		static Type FindType(string name)
		{
			lock (typesByName)
			{
				Type type;
				if (!typesByName.TryGetValue(name, out type))
				{
					type = Type.GetType(name);
					if (type == null)
					{
						foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
						{
							type = assembly.GetType(name);
							if (type != null)
							{
								break;
							}
						}
					}
					typesByName[name] = type;
				}
				return type;
			}
		}
	}
}
