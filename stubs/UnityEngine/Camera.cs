// Stand-in for UnityEngine.Camera: a camera's settings and its projections as plain math (orthographic or
// perspective, looking along its transform's forward axis, over its viewport rect of the 640 x 960 screen);
// nothing is drawn. Camera.main is the first active camera tagged "MainCamera".
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float near = 0.3f;
		public float far = 1000f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;

		public static Camera main
		{
			get
			{
				foreach (Object found in FindSceneObjectsOfType(typeof(Camera)))
				{
					Camera camera = (Camera)found;
					if (camera.enabled && camera.gameObject.activeInHierarchy && camera.gameObject.tag == "MainCamera") return camera;
				}
				return null;
			}
		}

		public float aspect { get { return (rect.width * Screen.width) / (rect.height * Screen.height); } }

		public float GetScreenWidth() { return Screen.width; }
		public float GetScreenHeight() { return Screen.height; }

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * position.z;
			Vector3 local = new Vector3((position.x * 2f - 1f) * halfHeight * aspect, (position.y * 2f - 1f) * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
			return new Vector3(local.x / (halfHeight * aspect) * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewport(position)); }

		/// <summary>
		/// Screen points are measured against Screen.width and Screen.height in this stub, in
		/// WorldToScreenPoint here and in ScreenToViewport below, even when targetTexture is set;
		/// Unity measures a camera that renders into a texture against that texture's size.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(rect.x * Screen.width + v.x * rect.width * Screen.width, rect.y * Screen.height + v.y * rect.height * Screen.height, v.z);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, near));
			return new Ray(origin, orthographic ? transform.rotation * Vector3.forward : origin - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewport(position)); }

		Vector3 ScreenToViewport(Vector3 position)
		{
			return new Vector3((position.x - rect.x * Screen.width) / (rect.width * Screen.width), (position.y - rect.y * Screen.height) / (rect.height * Screen.height), position.z);
		}
	}

	public partial class GameObject
	{
		public Camera camera { get { return GetComponent<Camera>(); } }
	}

	public partial class Component
	{
		public Camera camera { get { return GetComponent<Camera>(); } }
	}
}
