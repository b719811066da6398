// Stand-in for the Unity engine: the Transform hierarchy and its position, rotation and scale
// maths, written from Unity's documented behaviour.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionValue;
        Quaternion localRotationValue = Quaternion.identity;
        Vector3 localScaleValue = Vector3.one;

        internal Transform() { }

        public Transform parent => parentTransform;

        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>Visits the children in sibling order.</summary>
        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        public Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }
        public Quaternion localRotation { get => localRotationValue; set => localRotationValue = value; }
        public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }

        /// <summary>
        /// Multiplies the scales axis by axis and ignores rotation, whereas Unity's lossyScale is
        /// read from the world matrix, so the two differ when a rotated parent is scaled unevenly.
        /// </summary>
        public Vector3 lossyScale =>
            parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue);

        public Vector3 position
        {
            get => parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue);
            set => localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue;
            set => localRotationValue = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        /// <summary>Degrees about x, y and z.</summary>
        public Vector3 eulerAngles
        {
            // There is only a setter here, whereas Unity's eulerAngles can also be read.
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 TransformPoint(Vector3 point) => rotation * Vector3.Scale(lossyScale, point) + position;

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            return Divide(local, lossyScale);
        }

        static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        /// <summary>Moves along the object's own axes.</summary>
        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);

        /// <summary>Turns about the object's own axes, by degrees.</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) =>
            localRotationValue = localRotationValue * Quaternion.Euler(xAngle, yAngle, zAngle);

        /// <summary>worldPositionStays keeps the world position, rotation and scale.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (ReferenceEquals(newParent, parentTransform))
            {
                return;
            }
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;

            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                Runtime.roots.Remove(gameObject);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            else
            {
                Runtime.roots.Add(gameObject);
            }

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScaleValue = newParent == null ? worldScale : Divide(worldScale, newParent.lossyScale);
            }
            Runtime.RefreshActivation(gameObject);
        }

        /// <summary>Takes the place of another transform, as a RectTransform added to an object does.</summary>
        internal void TakeOver(Transform old)
        {
            localPositionValue = old.localPositionValue;
            localRotationValue = old.localRotationValue;
            localScaleValue = old.localScaleValue;
            parentTransform = old.parentTransform;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            }
            children.AddRange(old.children);
            foreach (Transform child in children)
            {
                child.parentTransform = this;
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>Fractions of the parent's rectangle; the pivot is taken at the centre.</summary>
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        Vector2 AnchorPoint
        {
            get
            {
                // The parent's sizeDelta stands in for the size of its rectangle, which in Unity
                // holds only when the parent's anchors meet at one point; a parent that is not a
                // RectTransform gives zero size.
                Vector2 size = parent is RectTransform rect ? rect.sizeDelta : Vector2.zero;
                return new Vector2(((anchorMin.x + anchorMax.x) / 2 - 0.5f) * size.x, ((anchorMin.y + anchorMax.y) / 2 - 0.5f) * size.y);
            }
        }

        /// <summary>The position relative to the anchors' point in the parent.</summary>
        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - AnchorPoint;
            set => localPosition = new Vector3(value.x + AnchorPoint.x, value.y + AnchorPoint.y, localPosition.z);
        }
    }
}
