// Stand-in for Unity's 2D physics: a Rigidbody2D that is simulated turns its transform by its
// angular velocity (degrees a second) and moves it by its velocity, slowed by its drag, once a
// frame before Update, as Unity's physics step does. No gravity, colliders or contacts.
using System.Linq;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public bool simulated { get; set; } = true;
        public float angularVelocity { get; set; }
        public Vector2 velocity { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float drag { get; set; }

        internal void Step(float dt)
        {
            if (!simulated || dt <= 0) return;
            angularVelocity *= 1f / (1f + dt * angularDrag);
            velocity *= 1f / (1f + dt * drag);
            var e = transform.eulerAngles;
            if (angularVelocity != 0) transform.eulerAngles = new Vector3(e.x, e.y, e.z + angularVelocity * dt);
            if (velocity != Vector2.zero) transform.position += (Vector3)(velocity * dt);
        }
    }

    public static class Physics2D
    {
        /// <summary>One physics step over the active bodies of the loaded scenes.</summary>
        internal static void Step(float dt)
        {
            foreach (var body in Player.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components.OfType<Rigidbody2D>()).ToList())
                if (!body.m_Destroyed) body.Step(dt);
        }
    }
}
