// Stands in for PlayMaker's variable types (HutongGames.PlayMaker): named variables an FSM holds,
// the per-FSM and global variable lists, and the attributes and enums the actions in src/ carry.
// The globals are declared by the project's PlayMakerGlobals asset, loaded through Resources as
// PlayMaker loads it: a text asset with a "<type> <name>" line each (type as in Fsm<type>, e.g. Bool).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public abstract class NamedVariable
	{
		public string Name;
		// Set on an action field that is left "None": IsNone then holds while no variable name is given.
		public bool UseVariable;
		public bool IsNone { get { return UseVariable && string.IsNullOrEmpty(Name); } }
		protected NamedVariable() { }
		protected NamedVariable(string name) { Name = name; }
	}

	public class FsmFloat : NamedVariable
	{
		public float Value { get; set; }
		public FsmFloat() { }
		public FsmFloat(string name) : base(name) { }
		public static implicit operator FsmFloat(float v) { return new FsmFloat { Value = v }; }
	}

	public class FsmInt : NamedVariable
	{
		public int Value { get; set; }
		public FsmInt() { }
		public FsmInt(string name) : base(name) { }
		public static implicit operator FsmInt(int v) { return new FsmInt { Value = v }; }
	}

	public class FsmBool : NamedVariable
	{
		public bool Value { get; set; }
		public FsmBool() { }
		public FsmBool(string name) : base(name) { }
		public static implicit operator FsmBool(bool v) { return new FsmBool { Value = v }; }
	}

	public class FsmString : NamedVariable
	{
		public string Value { get; set; }
		public FsmString() { Value = ""; }
		public FsmString(string name) : base(name) { Value = ""; }
		public static implicit operator FsmString(string v) { return new FsmString { Value = v }; }
	}

	public class FsmColor : NamedVariable
	{
		public Color Value { get; set; }
		public FsmColor() { }
		public FsmColor(string name) : base(name) { }
		public static implicit operator FsmColor(Color v) { return new FsmColor { Value = v }; }
	}

	public class FsmVector3 : NamedVariable
	{
		public Vector3 Value { get; set; }
		public FsmVector3() { }
		public FsmVector3(string name) : base(name) { }
		public static implicit operator FsmVector3(Vector3 v) { return new FsmVector3 { Value = v }; }
	}

	public class FsmGameObject : NamedVariable
	{
		public GameObject Value { get; set; }
		public FsmGameObject() { }
		public FsmGameObject(string name) : base(name) { }
		public static implicit operator FsmGameObject(GameObject v) { return new FsmGameObject { Value = v }; }
	}

	public class FsmObject : NamedVariable
	{
		public UnityEngine.Object Value { get; set; }
		public FsmObject() { }
		public FsmObject(string name) : base(name) { }
		public static implicit operator FsmObject(UnityEngine.Object v) { return new FsmObject { Value = v }; }
	}

	/// <summary>The variables of one FSM (or the global ones). A name the list does not declare
	/// gives null.</summary>
	public class FsmVariables
	{
		static FsmVariables s_globals;
		public static FsmVariables GlobalVariables { get { return s_globals ?? (s_globals = LoadGlobals()); } }

		static FsmVariables LoadGlobals()
		{
			FsmVariables globals = new FsmVariables();
			TextAsset asset = Resources.Load<TextAsset>("PlayMakerGlobals");
			foreach (string line in asset != null ? asset.text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries) : new string[0])
			{
				string[] declaration = line.Split(' ');
				globals.Add((NamedVariable)Activator.CreateInstance(Type.GetType(typeof(NamedVariable).Namespace + ".Fsm" + declaration[0]), declaration[1]));
			}
			return globals;
		}

		public List<NamedVariable> Variables = new List<NamedVariable>();

		/// <summary>Declares a variable (as the FSM's graph would); returns it.</summary>
		public T Add<T>(T variable) where T : NamedVariable
		{
			Variables.RemoveAll(v => v.Name == variable.Name);
			Variables.Add(variable);
			return variable;
		}

		T Find<T>(string name) where T : NamedVariable
		{
			foreach (NamedVariable v in Variables)
			{
				if (v.Name == name && v is T) return (T)v;
			}
			return null;
		}

		public FsmFloat GetFsmFloat(string name) { return Find<FsmFloat>(name); }
		public FsmInt GetFsmInt(string name) { return Find<FsmInt>(name); }
		public FsmBool GetFsmBool(string name) { return Find<FsmBool>(name); }
		public FsmString GetFsmString(string name) { return Find<FsmString>(name); }
		public FsmColor GetFsmColor(string name) { return Find<FsmColor>(name); }
		public FsmVector3 GetFsmVector3(string name) { return Find<FsmVector3>(name); }
		public FsmGameObject GetFsmGameObject(string name) { return Find<FsmGameObject>(name); }
		public FsmObject GetFsmObject(string name) { return Find<FsmObject>(name); }
	}

	public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }

	/// <summary>An action's target: the FSM's owner, or the GameObject given.</summary>
	public class FsmOwnerDefault
	{
		public OwnerDefaultOption OwnerOption = OwnerDefaultOption.UseOwner;
		public FsmGameObject GameObject = new FsmGameObject();
	}

	/// <summary>
	/// Empty in this stub. PlayMaker's FsmEventTarget holds where an event is sent, such as to
	/// itself, to a GameObject's FSM or as a broadcast, so that choice cannot be read or set here.
	/// </summary>
	public class FsmEventTarget
	{
	}

	/// <summary>
	/// Each of these enums has two values, while PlayMaker's UIHint and ActionCategory have many
	/// more, so an action attribute that names any other value will not compile against this stub.
	/// </summary>
	public enum UIHint { None, Variable }
	public enum ActionCategory { Application, Input }

	[AttributeUsage(AttributeTargets.Class)]
	public class ActionCategoryAttribute : Attribute
	{
		public string Category;
		public ActionCategoryAttribute(string category) { Category = category; }
		public ActionCategoryAttribute(ActionCategory category) { Category = category.ToString(); }
	}

	public class TooltipAttribute : Attribute { public string Text; public TooltipAttribute(string text) { Text = text; } }
	public class TitleAttribute : Attribute { public string Text; public TitleAttribute(string text) { Text = text; } }
	public class RequiredFieldAttribute : Attribute { }
	public class UIHintAttribute : Attribute { public UIHint Hint; public UIHintAttribute(UIHint hint) { Hint = hint; } }
	public class ObjectTypeAttribute : Attribute { public Type ObjectType; public ObjectTypeAttribute(Type t) { ObjectType = t; } }
	public class CheckForComponentAttribute : Attribute { public Type Type; public CheckForComponentAttribute(Type t) { Type = t; } }
	public class HasFloatSliderAttribute : Attribute
	{
		public float Min, Max;
		public HasFloatSliderAttribute(float min, float max) { Min = min; Max = max; }
	}
}
