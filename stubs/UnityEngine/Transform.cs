// Stand-in for Unity's Transform and RectTransform: hierarchy, local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal List<Transform> children = new List<Transform>();
        private Vector3 localPositionValue;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        public Vector3 localPosition { get { return this.localPositionValue; } set { this.localPositionValue = value; } }
        public Quaternion localRotation { get { return this.localRotationValue; } set { this.localRotationValue = value; } }
        public Vector3 localScale { get { return this.localScaleValue; } set { this.localScaleValue = value; } }
        public Transform parent { get { return this.parentValue; } set { this.SetParent(value, true); } }
        internal Transform root { get { return this.parentValue == null ? this : this.parentValue.root; } }
        public IEnumerator GetEnumerator() { return new List<Transform>(this.children).GetEnumerator(); }

        public Vector3 position
        {
            get { return this.parentValue == null ? this.localPositionValue : this.parentValue.TransformPoint(this.localPositionValue); }
            set { this.localPositionValue = this.parentValue == null ? value : this.parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return this.parentValue == null ? this.localRotationValue : this.parentValue.rotation * this.localRotationValue; }
            set { this.localRotationValue = this.parentValue == null ? value : Quaternion.Inverse(this.parentValue.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return this.parentValue == null ? this.localScaleValue : Vector3.Scale(this.parentValue.lossyScale, this.localScaleValue); }
        }

        public Vector3 forward { get { return this.rotation * Vector3.forward; } }
        public Vector3 up { get { return this.rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 point)
        {
            var local = this.localPositionValue + this.localRotationValue * Vector3.Scale(this.localScaleValue, point);
            return this.parentValue == null ? local : this.parentValue.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var inParent = this.parentValue == null ? point : this.parentValue.InverseTransformPoint(point);
            var unrotated = Quaternion.Inverse(this.localRotationValue) * (inParent - this.localPositionValue);
            return new Vector3(Divide(unrotated.x, this.localScaleValue.x), Divide(unrotated.y, this.localScaleValue.y), Divide(unrotated.z, this.localScaleValue.z));
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            var inParent = this.parentValue == null ? direction : this.parentValue.InverseTransformDirection(direction);
            return Quaternion.Inverse(this.localRotationValue) * inParent;
        }

        private static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Rotate(Vector3 eulers) { this.localRotationValue = this.localRotationValue * Quaternion.Euler(eulers); }

        public void SetParent(Transform newParent) { this.SetParent(newParent, true); }

        /// <summary>
        /// No check stops newParent from being this transform or one of its descendants. Unity
        /// refuses such a parent, but here it would make root and position recurse without end.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var go = this.gameObject;
            bool was = go.activeInHierarchy;
            Vector3 worldPosition = this.position, worldScale = this.lossyScale;
            Quaternion worldRotation = this.rotation;
            if (this.parentValue != null) this.parentValue.children.Remove(this);
            this.parentValue = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                this.rotation = worldRotation;
                this.position = worldPosition;
                var parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                this.localScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            EngineHost.ActivityChanged(go, was);
        }

        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.Find(child => child.gameObject.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public Transform FindChild(string path) { return this.Find(path); }

        public void SetAsFirstSibling() { this.MoveSibling(0); }
        public void SetAsLastSibling() { this.MoveSibling(-1); }

        private void MoveSibling(int index)
        {
            if (this.parentValue == null) return;
            var siblings = this.parentValue.children;
            siblings.Remove(this);
            siblings.Insert(index < 0 ? siblings.Count : index, this);
        }

        internal void MoveTo(Transform replacement)
        {
            replacement.localPositionValue = this.localPositionValue;
            replacement.localRotationValue = this.localRotationValue;
            replacement.localScaleValue = this.localScaleValue;
            replacement.parentValue = this.parentValue;
            replacement.children = this.children;
            if (this.parentValue != null) this.parentValue.children[this.parentValue.children.IndexOf(this)] = replacement;
            foreach (var child in this.children) child.parentValue = replacement;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        private Vector2 ParentSize
        {
            get
            {
                if (this.parentValue is RectTransform parentRect) return parentRect.rect.size;
                var canvasScaler = this.gameObject.GetComponent<UnityEngine.UI.CanvasScaler>();
                float scale = canvasScaler == null || canvasScaler.scaleFactor <= 0f ? 1f : canvasScaler.scaleFactor;
                return new Vector2(Screen.width / scale, Screen.height / scale);
            }
        }

        private Vector2 AnchorReference
        {
            get
            {
                var parentRect = this.parentValue as RectTransform;
                if (parentRect == null) return Vector2.zero;
                var r = parentRect.rect;
                return new Vector2(r.x + r.width * Mathf.Lerp(this.anchorMin.x, this.anchorMax.x, this.pivot.x),
                                   r.y + r.height * Mathf.Lerp(this.anchorMin.y, this.anchorMax.y, this.pivot.y));
            }
        }

        public Vector2 anchoredPosition
        {
            get { var reference = this.AnchorReference; return new Vector2(this.localPosition.x - reference.x, this.localPosition.y - reference.y); }
            set { var reference = this.AnchorReference; this.localPosition = new Vector3(value.x + reference.x, value.y + reference.y, this.localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                var parentSize = this.ParentSize;
                if (!(this.parentValue is RectTransform))
                {
                    return new Rect(-this.pivot.x * parentSize.x, -this.pivot.y * parentSize.y, parentSize.x, parentSize.y);
                }
                float width = parentSize.x * (this.anchorMax.x - this.anchorMin.x) + this.sizeDelta.x;
                float height = parentSize.y * (this.anchorMax.y - this.anchorMin.y) + this.sizeDelta.y;
                return new Rect(-this.pivot.x * width, -this.pivot.y * height, width, height);
            }
        }

        public Vector2 offsetMin
        {
            get { return this.anchoredPosition - Vector2.Scale(this.sizeDelta, this.pivot); }
            set
            {
                var offset = value - this.offsetMin;
                this.sizeDelta -= offset;
                this.anchoredPosition += Vector2.Scale(offset, Vector2.one - this.pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return this.anchoredPosition + Vector2.Scale(this.sizeDelta, Vector2.one - this.pivot); }
            set
            {
                var offset = value - this.offsetMax;
                this.sizeDelta += offset;
                this.anchoredPosition += Vector2.Scale(offset, this.pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var parentSize = this.ParentSize;
            if (axis == Axis.Horizontal) this.sizeDelta.x = size - parentSize.x * (this.anchorMax.x - this.anchorMin.x);
            else this.sizeDelta.y = size - parentSize.y * (this.anchorMax.y - this.anchorMin.y);
        }
    }
}
