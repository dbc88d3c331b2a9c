// Stands in for the engine's navigation (in UnityEngine, as in its version 4): agents walk straight to their destination on flat ground.
using System;

namespace UnityEngine
{
	public sealed class NavMeshAgent : Behaviour
	{
		Vector3 m_Destination;
		bool m_HasPath;
		bool m_Stopped;
		Vector3 m_Velocity;

		public float speed = 3.5f;
		public float acceleration = 8f;
		public float angularSpeed = 120f;
		public float stoppingDistance;
		public bool updateRotation = true;
		public bool updatePosition = true;
		public bool autoBraking = true;
		public float radius = 0.5f;
		public float height = 2f;
		public float baseOffset;
		public int walkableMask = -1;

		public Vector3 destination
		{
			get { return m_HasPath ? m_Destination : transform.position; }
			set { SetDestination(value); }
		}

		public bool SetDestination(Vector3 target)
		{
			m_Destination = target;
			m_HasPath = true;
			return true;
		}

		public void Stop() { Stop(false); }
		/// <summary>
		/// stopUpdates is ignored here; in Unity 4, true also stops the agent updating its position
		/// and rotation.
		/// </summary>
		public void Stop(bool stopUpdates) { m_Stopped = true; m_Velocity = Vector3.zero; }
		public void Resume() { m_Stopped = false; }
		public void ResetPath() { m_HasPath = false; m_Velocity = Vector3.zero; }
		public bool Warp(Vector3 newPosition) { transform.position = newPosition; return true; }

		public bool hasPath { get { return m_HasPath; } }
		/// <summary>
		/// Always false, because the destination is taken at once; Unity can report true until a
		/// new path has been computed.
		/// </summary>
		public bool pathPending { get { return false; } }
		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public Vector3 steeringTarget { get { return destination; } }

		public float remainingDistance
		{
			get
			{
				if (!m_HasPath) return 0f;
				Vector3 d = m_Destination - transform.position;
				d.y = 0f;
				return d.magnitude;
			}
		}

		// Straight toward the destination at full speed, turning to face the way it goes.
		internal override void Tick(float deltaTime)
		{
			if (!enabled || !m_HasPath || m_Stopped || deltaTime <= 0f)
			{
				m_Velocity = Vector3.zero;
				return;
			}
			Vector3 pos = transform.position;
			Vector3 to = m_Destination - pos;
			to.y = 0f;
			float dist = to.magnitude;
			if (dist <= Mathf.Max(stoppingDistance, 0.001f))
			{
				m_Velocity = Vector3.zero;
				return;
			}
			float step = Mathf.Min(speed * deltaTime, dist - stoppingDistance);
			Vector3 dir = to / dist;
			m_Velocity = dir * speed;
			if (updatePosition) transform.position = pos + dir * Mathf.Max(0f, step);
			if (updateRotation) transform.rotation = Quaternion.LookRotation(dir);
		}
	}

	public struct NavMeshHit
	{
		Vector3 m_Position;
		Vector3 m_Normal;
		float m_Distance;
		bool m_Hit;

		public Vector3 position { get { return m_Position; } set { m_Position = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public bool hit { get { return m_Hit; } set { m_Hit = value; } }
	}

	public sealed class NavMeshPath
	{
		internal Vector3[] m_Corners = new Vector3[0];

		public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
		public NavMeshPathStatus status { get { return m_Corners.Length > 0 ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid; } }
		public void ClearCorners() { m_Corners = new Vector3[0]; }
	}

	public enum NavMeshPathStatus
	{
		PathComplete,
		PathPartial,
		PathInvalid
	}

	public sealed class NavMesh
	{
		// All ground is walkable: the point itself is on the mesh.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int allowedMask)
		{
			hit = new NavMeshHit();
			hit.position = sourcePosition;
			hit.normal = Vector3.up;
			hit.hit = true;
			return true;
		}

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int passableMask, NavMeshPath path)
		{
			// passableMask is ignored, so every path is just the two end points; Unity routes
			// around what the mask excludes.
			path.m_Corners = new Vector3[] { sourcePosition, targetPosition };
			return true;
		}
	}
}
