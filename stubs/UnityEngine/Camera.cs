// Stands in for the Unity engine: Camera with a real projection (orthographic and perspective)
// between world, viewport and screen points, and rays through screen/viewport points.
using System;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		float m_aspect; bool m_aspectSet;
		Rect m_rect = new Rect(0, 0, 1, 1);
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Rect rect
		{
			get { return m_rect; }
			set { m_rect = Rect.MinMaxRect(Mathf.Clamp01(value.xMin), Mathf.Clamp01(value.yMin), Mathf.Clamp01(value.xMax), Mathf.Clamp01(value.yMax)); }
		}
		/// <summary>
		/// Comes from Screen's size alone; this camera has no render texture, whose size Unity
		/// would use instead when one is set.
		/// </summary>
		public Rect pixelRect { get { return new Rect(m_rect.x * Screen.width, m_rect.y * Screen.height, m_rect.width * Screen.width, m_rect.height * Screen.height); } }
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		public float aspect
		{
			get { return m_aspectSet ? m_aspect : (pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f); }
			set { m_aspect = value; m_aspectSet = true; }
		}
		public void ResetAspect() { m_aspectSet = false; }

		public static Camera main
		{
			get { foreach (GameObject g in GameObject.FindGameObjectsWithTag("MainCamera")) { Camera c = g.GetComponent<Camera>(); if (c != null && c.enabled) return c; } return null; }
		}
		public static Camera mainCamera { get { return main; } }
		public static Camera[] allCameras { get { return EngineLoop.FindObjects(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).ToArray(); } }

		// half height of the view at view depth z
		float HalfHeight(float z) { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 d = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(d.z);
			if (h == 0) return new Vector3(0.5f, 0.5f, d.z);
			return new Vector3(d.x / (h * aspect) * 0.5f + 0.5f, d.y / h * 0.5f + 0.5f, d.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			Vector3 d = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
			return transform.position + transform.rotation * d;
		}
		public Vector3 ViewportToScreenPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
		public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.width != 0 ? (p.x - r.x) / r.width : 0, r.height != 0 ? (p.y - r.y) / r.height : 0, p.z); }
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic) return new Ray(near, transform.forward);
			return new Ray(near, near - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}
}
