/*
 * Fills objects from parsed key-value data by reflection. toObject walks a target's public
 * properties, then its public fields, and looks each name up in the dictionary. It passes the
 * value found through convertObject to match the member's type. convertObject calls back into
 * toObject for nested dictionaries and arrays of them. A member that fails is logged and keeps its
 * value, so the rest still fill in.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class Util
{
	/// <summary>
	/// value must not be null, since its type is read first.
	/// </summary>
	public static object convertObject(object value, Type t)
	{
		if (t.Equals(value.GetType()))
		{
			return value;
		}
		if (t.IsEnum)
		{
			// Enum names match case-insensitively; numbers map through Enum.ToObject.
			if (value is string)
			{
				return Enum.Parse(t, value as string, ignoreCase: true);
			}
			return Enum.ToObject(t, value);
		}
		if (value is Dictionary<string, object>)
		{
			// A nested dictionary becomes a fresh instance of t, so t needs a parameterless
			// constructor.
			value = toObject(Activator.CreateInstance(t), value as Dictionary<string, object>);
		}
		else if (value is List<object>)
		{
			// Lists convert only to arrays, and an empty list yields null rather than an empty
			// array.
			if (!t.IsArray)
			{
				throw new InvalidCastException();
			}
			List<object> list = value as List<object>;
			if (list == null || list.Count == 0)
			{
				value = null;
			}
			else
			{
				value = Activator.CreateInstance(t, list.Count);
				Type elementType = t.GetElementType();
				if (elementType.IsClass && !elementType.Equals(typeof(string)))
				{
					List<object> convertedList = new List<object>();
					foreach (object item in list)
					{
						if (item is Dictionary<string, object>)
						{
							convertedList.Add(toObject(Activator.CreateInstance(elementType), item as Dictionary<string, object>));
						}
						else
						{
							convertedList.Add(item);
						}
					}
					list = convertedList;
				}
				for (int i = 0; i < list.Count; i++)
				{
					object element = null;
					// The finally block stores element even when continue or a failed conversion
					// leaves the body. So a null in a string array becomes an empty string, and a
					// conversion error stores null at that index before the exception propagates.
					try
					{
						object entry = list[i];
						if (entry == null)
						{
							if (elementType == typeof(string))
							{
								element = string.Empty;
								continue;
							}
							element = null;
							continue;
						}
						// convertObject keeps an element of the right type and maps enum elements by
						// name or number.
						element = convertObject(entry, elementType);
					}
					finally
					{
						((Array)value).SetValue(element, i);
					}
				}
			}
		}
		else
		{
			// Scalars go through Convert.ChangeType; for example, a long 5 into an int member
			// gives 5.
			value = Convert.ChangeType(value, t);
		}
		return value;
	}

	/// <summary>
	/// Returns null when dict is null; otherwise fills and returns target itself.
	/// </summary>
	public static T toObject<T>(T target, Dictionary<string, object> dict) where T : class
	{
		if (dict == null)
		{
			return null;
		}
		Type type = target.GetType();
		PropertyInfo[] properties = type.GetProperties();
		foreach (PropertyInfo propertyInfo in properties)
		{
            string name = propertyInfo.Name;
            // Members without a matching key keep their current value.
            if (dict.TryGetValue(name, out object value))
			{
				try
				{
					value = convertObject(value, propertyInfo.PropertyType);
					propertyInfo.SetValue(target, value, null);
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
				}
			}
		}
		FieldInfo[] fields = type.GetFields();
		foreach (FieldInfo fieldInfo in fields)
		{
            string name = fieldInfo.Name;
            if (dict.TryGetValue(name, out object value))
			{
				try
				{
					// A null value leaves the field unchanged.
					if (value == null)
					{
						continue;
					}
					value = convertObject(value, fieldInfo.FieldType);
					fieldInfo.SetValue(target, value);
				}
				catch (Exception ex)
				{
					Debug.LogError(typeof(T));
					Debug.LogError(value);
					Debug.LogError(fieldInfo.Name);
					Debug.LogError(fieldInfo.FieldType);
					Debug.LogError(name + " : " + ex);
					Debug.LogError(ex.StackTrace);
				}
			}
		}
		return target;
	}

	/// <summary>
	/// Does the same filling as the generic overload for targets typed only as object, which
	/// convertObject uses for nested values.
	/// </summary>
	public static object toObject(object target, Dictionary<string, object> dict)
	{
		if (dict == null)
		{
			return null;
		}
		Type type = target.GetType();
		PropertyInfo[] properties = type.GetProperties();
		foreach (PropertyInfo propertyInfo in properties)
		{
            string name = propertyInfo.Name;
            if (dict.TryGetValue(name, out object value))
			{
				try
				{
					value = convertObject(value, propertyInfo.PropertyType);
					propertyInfo.SetValue(target, value, null);
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
				}
			}
		}
		FieldInfo[] fields = type.GetFields();
		foreach (FieldInfo fieldInfo in fields)
		{
            string name = fieldInfo.Name;
            if (dict.TryGetValue(name, out object value))
			{
				try
				{
					if (value == null)
					{
						Debug.Log(null);
						continue;
					}
					value = convertObject(value, fieldInfo.FieldType);
					fieldInfo.SetValue(target, value);
				}
				catch (Exception ex)
				{
					Debug.LogError(name + " : " + ex);
					Debug.LogError(ex.StackTrace);
				}
			}
		}
		return target;
	}
}
