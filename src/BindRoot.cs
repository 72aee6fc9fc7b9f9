/*
 * Scene singleton that lists the objects a BindTextMesh path can start from, each with the name of
 * the component type to read on it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BindRoot : UtilsMonoSceneSingleton<BindRoot> {
	override public void Init () {}

	[Serializable]
	public class Bindable {
		public GameObject gameObject;
		/// <summary>
		/// Resolved with Type.GetType, which returns null when the name cannot be found.
		/// </summary>
		public string type;

		public Type GetNamedType() {
			return Type.GetType( type );
		}
	}

	public List<Bindable> bindableObjects = new List<Bindable>();
}
