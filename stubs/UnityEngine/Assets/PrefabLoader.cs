// Part of the Unity engine stand-in: reads a prefab that carries settings, Resources/<path>.prefab.txt, and
// the host's scene files (same lines; there every object is named by its path from a scene root).
// Prefabs are not written as Unity files; a prefab whose settings the game reads is a plain text file:
//
//   # a comment (blank lines are skipped too)
//   Component ClientSetup              adds a component (type by full or short name) to the current object
//   LoginBoxAddress = account.example  sets a field (or property) of the last component added
//   Timeout = 30                       numbers use '.' for decimals; bool is true/false; enums by name
//   Offset = 1, 2.5, 0                 Vector2/3/4, Quaternion, Color, Rect: numbers split by ',' or spaces
//   Title = "  spaced text\n"          quotes keep spaces; \n \t \" \\ are escapes inside quotes
//   Credits = @Credits                 a reference: Resources.Load("Credits") as the field's type
//   Bar = &Child/Grandchild            a reference to a node given earlier in the file, by its path below the
//                                      current object (& alone: the object itself): the node's GameObject, Transform or
//                                      component of the field's type (the first one)
//   Names += first                     appends to an array or List field (Names = [] makes it empty)
//   Inner.Speed = 2                    sets a field of a field ([Serializable] class or struct)
//   Items[2].Speed = 2                 sets a field of an array's or a List's element (grown to hold it);
//                                      a reference (&) may be set so too
//   Icon = null
//   Object Child/Grandchild            moves to the object at that path below the root (made when missing);
//                                      "Object ." is the root again
//   Inactive                           the current object starts inactive
//   Tag MainCamera                     the current object's tag
//   Layer Terrain                      the current object's layer, by name (LayerMask.NameToLayer)
//
// The root is named after the file. The prefab is a placeholder (see PlayerLoop.cs): lookups on it for
// children or components it doesn't list make blank ones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
	internal static class PrefabLoader
	{
		/// <summary>A blank prefab: a placeholder object with nothing on it.</summary>
		internal static GameObject Blank(string name)
		{
			GameObject go = GameObject.CreateDetached(name, true);
			go.m_placeholder = true;
			return go;
		}

		internal static GameObject Load(string name, string file)
		{
			GameObject root = Blank(name);
			foreach (Host.SceneObject spec in Parse(file, true))
			{
				GameObject go = spec.Path.Length == 0 ? root : root.transform.Find(spec.Path).gameObject;
				Apply(go, spec, file);
			}
			return root;
		}

		/// <summary>Adds the spec's components (one of each type: an existing one is reused), sets its
		/// fields and active state on the object.</summary>
		internal static void Apply(GameObject go, Host.SceneObject spec, string source)
		{
			go.m_activeSelf = spec.Active;
			if (spec.Tag != null) go.tag = spec.Tag;
			if (spec.Layer != null) go.layer = LayerMask.NameToLayer(spec.Layer);
			if (spec.Components != null)
				foreach (Type t in spec.Components)
					if (t != typeof(Transform) && go.GetComponentStrict(t) == null) go.AddComponent(t);
			foreach (Host.Setting setting in spec.Settings)
			{
				try
				{
					Component c = setting.Component == typeof(Transform) ? go.transform : go.GetComponentStrict(setting.Component);
					SetMember(c, setting.Field, setting.Value, setting.Append, go);
				}
				catch (Exception e)
				{
					Debug.LogError((source ?? go.name) + ": " + setting.Component.Name + "." + setting.Field + ": " + (e.InnerException ?? e).Message);
				}
			}
		}

		/// <summary>The node at the path below go, as the type asked: its GameObject, Transform or component.</summary>
		static object Node(GameObject go, string path, Type type)
		{
			Transform node = go.transform.FindStrict(path.Split('/'), 0);
			if (node == null) throw new FormatException("no node " + path + " below " + go.name);
			if (type == typeof(GameObject)) return node.gameObject;
			if (type == typeof(Transform)) return node;
			Component component = node.gameObject.GetComponentStrict(type);
			if (component == null) throw new FormatException(path + " has no " + type.Name);
			return component;
		}

		/// <summary>Reads a prefab or scene file into object specs; for a prefab the lines before any
		/// "Object" line are the root's (path ""), "Object ." is the root again.</summary>
		internal static List<Host.SceneObject> Parse(string file, bool prefab)
		{
			List<Host.SceneObject> specs = new List<Host.SceneObject>();
			Host.SceneObject current = prefab ? new Host.SceneObject("") : null;
			if (current != null) specs.Add(current);
			Type component = null;
			int lineNumber = 0;
			foreach (string raw in File.ReadAllLines(file))
			{
				lineNumber++;
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				try
				{
					if (line.StartsWith("Object "))
					{
						string path = line.Substring(7).Trim();
						if (path == ".") path = "";
						current = specs.Find(o => o.Path == path);
						if (current == null) { current = new Host.SceneObject(path); specs.Add(current); }
						component = null;
					}
					else if (current == null)
					{
						throw new FormatException("expected an 'Object <path>' line first");
					}
					else if (line.StartsWith("Component "))
					{
						string typeName = line.Substring(10).Trim();
						component = PlayerLoop.FindType(typeName);
						if (component == null || !typeof(Component).IsAssignableFrom(component))
							throw new FormatException("unknown component type " + typeName);
						List<Type> list = new List<Type>(current.Components ?? new Type[0]);
						if (!list.Contains(component)) list.Add(component);
						current.Components = list.ToArray();
					}
					else if (line == "Inactive")
					{
						current.Active = false;
					}
					else if (line.StartsWith("Tag "))
					{
						current.Tag = line.Substring(4).Trim();
					}
					else if (line.StartsWith("Layer "))
					{
						current.Layer = line.Substring(6).Trim();
					}
					else
					{
						int eq = line.IndexOf('=');
						if (eq <= 0 || component == null) throw new FormatException("expected 'field = value' after a Component line");
						bool append = line[eq - 1] == '+';
						string field = line.Substring(0, append ? eq - 1 : eq).Trim();
						string value = line.Substring(eq + 1).Trim();
						current.Settings.Add(new Host.Setting { Component = component, Field = field, Value = value, Append = append });
					}
				}
				catch (Exception e)
				{
					Debug.LogError(file + ":" + lineNumber + ": " + e.Message);
				}
			}
			return specs;
		}

		/// <summary>Sets the field at the path below target from the text (a reference names a node below go).</summary>
		static void SetMember(object target, string path, string text, bool append, GameObject go)
		{
			int dot = path.IndexOf('.');
			int bracket = path.IndexOf('[');
			if (dot > 0 && bracket > 0 && bracket < dot)
			{
				string name = path.Substring(0, bracket);
				int index = int.Parse(path.Substring(bracket + 1, path.IndexOf(']') - bracket - 1), CultureInfo.InvariantCulture);
				Type listType = MemberType(target, name);
				if (!listType.IsArray)
				{
					// A List's element: the list grows to hold it.
					IList list = (IList)GetMember(target, name) ?? (IList)Activator.CreateInstance(listType);
					while (list.Count <= index) list.Add(Activator.CreateInstance(listType.GetGenericArguments()[0], true));
					object item = list[index];
					SetMember(item, path.Substring(dot + 1), text, append, go);
					list[index] = item;
					SetMemberValue(target, name, list);
					return;
				}
				Type elementType = listType.GetElementType();
				Array items = (Array)GetMember(target, name) ?? Array.CreateInstance(elementType, 0);
				if (items.Length <= index)
				{
					Array grown = Array.CreateInstance(elementType, index + 1);
					Array.Copy(items, grown, items.Length);
					items = grown;
				}
				object element = items.GetValue(index) ?? Activator.CreateInstance(elementType, true);
				SetMember(element, path.Substring(dot + 1), text, append, go);
				items.SetValue(element, index);
				SetMemberValue(target, name, items);
				return;
			}
			if (dot > 0)
			{
				string head = path.Substring(0, dot);
				Type headType = MemberType(target, head);
				object inner = GetMember(target, head);
				if (inner == null)
				{
					inner = Activator.CreateInstance(headType, true);
				}
				SetMember(inner, path.Substring(dot + 1), text, append, go);
				SetMemberValue(target, head, inner);
				return;
			}
			Type type = MemberType(target, path);
			if (append)
			{
				object list = GetMember(target, path);
				Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				object item = Parse(text, elementType);
				if (type.IsArray)
				{
					Array old = (Array)list ?? Array.CreateInstance(elementType, 0);
					Array grown = Array.CreateInstance(elementType, old.Length + 1);
					Array.Copy(old, grown, old.Length);
					grown.SetValue(item, old.Length);
					SetMemberValue(target, path, grown);
				}
				else
				{
					if (list == null) { list = Activator.CreateInstance(type); SetMemberValue(target, path, list); }
					((IList)list).Add(item);
				}
				return;
			}
			SetMemberValue(target, path, text.StartsWith("&") ? Node(go, text.Substring(1).Trim(), type) : Parse(text, type));
		}

		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Flags | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			return null;
		}

		static Type MemberType(object target, string name)
		{
			FieldInfo f = FindField(target.GetType(), name);
			if (f != null) return f.FieldType;
			PropertyInfo p = target.GetType().GetProperty(name, Flags);
			if (p != null) return p.PropertyType;
			throw new FormatException(target.GetType().Name + " has no field " + name);
		}
		static object GetMember(object target, string name)
		{
			FieldInfo f = FindField(target.GetType(), name);
			if (f != null) return f.GetValue(target);
			return target.GetType().GetProperty(name, Flags).GetValue(target, null);
		}
		static void SetMemberValue(object target, string name, object value)
		{
			FieldInfo f = FindField(target.GetType(), name);
			if (f != null) { f.SetValue(target, value); return; }
			target.GetType().GetProperty(name, Flags).SetValue(target, value, null);
		}

		internal static object Parse(string text, Type type)
		{
			if (text == "null") return null;
			if (text == "[]")
			{
				if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
				return Activator.CreateInstance(type);
			}
			if (text.StartsWith("@"))
			{
				Type assetType = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
				return Resources.Load(text.Substring(1).Trim(), assetType);
			}
			CultureInfo inv = CultureInfo.InvariantCulture;
			if (type == typeof(string)) return Unquote(text);
			if (type.IsEnum) return Enum.Parse(type, text.Replace('|', ','), true);
			if (type == typeof(bool)) return bool.Parse(text);
			if (type == typeof(char)) return Unquote(text)[0];
			if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(text, type, inv);
			float[] n = type.IsValueType && type.Assembly == typeof(Object).Assembly ? Numbers(text) : null;
			if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
			if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f);
			if (type == typeof(Vector4)) return new Vector4(n[0], n[1], n.Length > 2 ? n[2] : 0f, n.Length > 3 ? n[3] : 0f);
			if (type == typeof(Quaternion)) return n.Length == 3 ? Quaternion.Euler(n[0], n[1], n[2]) : new Quaternion(n[0], n[1], n[2], n[3]);
			if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
			if (type == typeof(Color32)) return new Color32((byte)n[0], (byte)n[1], (byte)n[2], n.Length > 3 ? (byte)n[3] : (byte)255);
			if (type == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
			if (Nullable.GetUnderlyingType(type) != null) return Parse(text, Nullable.GetUnderlyingType(type));
			throw new FormatException("can't read a " + type.Name + " from '" + text + "'");
		}

		static float[] Numbers(string text)
		{
			string[] parts = text.Split(new char[] { ',', ' ', '\t', '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
			float[] result = new float[parts.Length];
			for (int i = 0; i < parts.Length; i++) result[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
			return result;
		}

		static string Unquote(string text)
		{
			if (text.Length < 2 || text[0] != '"' || text[text.Length - 1] != '"') return text;
			StringBuilder sb = new StringBuilder();
			for (int i = 1; i < text.Length - 1; i++)
			{
				char c = text[i];
				if (c == '\\' && i + 1 < text.Length - 1)
				{
					char e = text[++i];
					sb.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e == 'r' ? '\r' : e);
				}
				else sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
