// Stands in for the engine's Camera: it renders nothing, but its projection between world, viewport and screen is real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		public RenderTexture targetTexture;
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		float m_Aspect = -1f;

		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
					if (c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> found = new List<Camera>();
				foreach (Object o in World.FindAll(typeof(Camera)))
					if (((Camera)o).enabled) found.Add((Camera)o);
				return found.ToArray();
			}
		}

		// The viewport on the screen (or the target texture), from 0 to 1.
		public Rect rect
		{
			get { return m_Rect; }
			set
			{
				float x0 = Mathf.Clamp01(value.xMin), y0 = Mathf.Clamp01(value.yMin);
				float x1 = Mathf.Clamp01(value.xMax), y1 = Mathf.Clamp01(value.yMax);
				m_Rect = Rect.MinMaxRect(x0, y0, x1, y1);
			}
		}

		float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public Rect pixelRect
		{
			get { return new Rect(m_Rect.x * TargetWidth, m_Rect.y * TargetHeight, m_Rect.width * TargetWidth, m_Rect.height * TargetHeight); }
			set { rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight); }
		}

		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		public float aspect
		{
			get
			{
				if (m_Aspect > 0f) return m_Aspect;
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
			set { m_Aspect = value; }
		}

		public void ResetAspect() { m_Aspect = -1f; }
		/// <summary>
		/// Empty here, so nothing is drawn; Unity renders the camera's view immediately.
		/// </summary>
		public void Render() { }

		// Camera space: x right, y up, z the distance along the view.
		Vector3 ToView(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
		Vector3 FromView(Vector3 view) { return transform.position + transform.rotation * view; }

		float HalfHeightAt(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = ToView(position);
			float hh = orthographic ? orthographicSize : v.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float hw = hh * aspect;
			if (hh == 0f) return new Vector3(0.5f, 0.5f, v.z);
			return new Vector3(0.5f + 0.5f * v.x / hw, 0.5f + 0.5f * v.y / hh, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float z = position.z;
			float hh = HalfHeightAt(z);
			float hw = hh * aspect;
			return FromView(new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, z));
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		public Ray ViewportPointToRay(Vector3 position)
		{
			if (orthographic)
			{
				Vector3 o = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
				return new Ray(o, transform.forward);
			}
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
			return new Ray(near, far - near);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

		// The six planes of the view (left, right, bottom, top, near, far), facing inward.
		internal Plane[] FrustumPlanes()
		{
			Vector3 nbl = ViewportToWorldPoint(new Vector3(0f, 0f, nearClipPlane));
			Vector3 nbr = ViewportToWorldPoint(new Vector3(1f, 0f, nearClipPlane));
			Vector3 ntl = ViewportToWorldPoint(new Vector3(0f, 1f, nearClipPlane));
			Vector3 ntr = ViewportToWorldPoint(new Vector3(1f, 1f, nearClipPlane));
			Vector3 fbl = ViewportToWorldPoint(new Vector3(0f, 0f, farClipPlane));
			Vector3 fbr = ViewportToWorldPoint(new Vector3(1f, 0f, farClipPlane));
			Vector3 ftl = ViewportToWorldPoint(new Vector3(0f, 1f, farClipPlane));
			Vector3 ftr = ViewportToWorldPoint(new Vector3(1f, 1f, farClipPlane));
			Vector3 fwd = transform.forward;
			return new Plane[]
			{
				Facing(new Plane(nbl, ftl, fbl), (nbr + fbr) * 0.5f),
				Facing(new Plane(nbr, fbr, ftr), (nbl + fbl) * 0.5f),
				Facing(new Plane(nbl, fbl, fbr), (ntl + ftl) * 0.5f),
				Facing(new Plane(ntl, ftr, ftl), (nbl + fbl) * 0.5f),
				new Plane(fwd, nbl),
				new Plane(-fwd, fbl)
			};
		}

		static Plane Facing(Plane p, Vector3 inside)
		{
			if (p.GetDistanceToPoint(inside) < 0f) p = new Plane(-p.normal, -p.distance);
			return p;
		}
	}

	public sealed class GeometryUtility
	{
		public static Plane[] CalculateFrustumPlanes(Camera camera) { return camera.FrustumPlanes(); }

		// False only when the box lies wholly behind one of the planes.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center, e = bounds.extents;
			foreach (Plane p in planes)
			{
				Vector3 n = p.normal;
				float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
				if (p.GetDistanceToPoint(c) + r < 0f) return false;
			}
			return true;
		}
	}
}
