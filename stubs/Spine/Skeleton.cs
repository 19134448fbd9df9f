// Stand-in for the Spine runtime (Spine): a skeleton instance, its bones and their 2D world transforms.
using System;
using UnityEngine;

namespace Spine
{
    public class Bone
    {
        public BoneData Data { get; }
        public Skeleton Skeleton { get; }
        public Bone Parent { get; }
        public ExposedList<Bone> Children { get; } = new ExposedList<Bone>();
        public float x, y, rotation, scaleX, scaleY;
        public bool IsVisible = true;
        float a = 1, b, c, d = 1, worldX, worldY;

        public Bone(BoneData data, Skeleton skeleton, Bone parent)
        {
            Data = data;
            Skeleton = skeleton;
            Parent = parent;
            SetToSetupPose();
        }

        public float WorldRotationX { get { return MathF.Atan2(c, a) * Mathf.Rad2Deg; } }

        public void SetToSetupPose()
        {
            x = Data.X;
            y = Data.Y;
            rotation = Data.Rotation;
            scaleX = Data.ScaleX;
            scaleY = Data.ScaleY;
        }

        /// <summary>Computes the world transform from the local one and the parents' (or the skeleton's for a root).</summary>
        public void UpdateWorldTransform()
        {
            float r = rotation * Mathf.Deg2Rad, cos = MathF.Cos(r), sin = MathF.Sin(r);
            float la = cos * scaleX, lb = -sin * scaleY, lc = sin * scaleX, ld = cos * scaleY;
            if (Parent == null)
            {
                float sx = Skeleton.ScaleX * (Skeleton.FlipX ? -1 : 1), sy = Skeleton.ScaleY;
                a = la * sx; b = lb * sx; c = lc * sy; d = ld * sy;
                worldX = x * sx + Skeleton.X;
                worldY = y * sy + Skeleton.Y;
                return;
            }
            // Unlike Spine, this stub recomputes the parent's world transform before using it, so
            // each bone also updates its whole parent chain. In Spine, the skeleton updates bones
            // parent-first, and each bone only reads its parent's stored world values.
            Parent.UpdateWorldTransform();
            Bone p = Parent;
            worldX = p.a * x + p.b * y + p.worldX;
            worldY = p.c * x + p.d * y + p.worldY;
            a = p.a * la + p.b * lc; b = p.a * lb + p.b * ld;
            c = p.c * la + p.d * lc; d = p.c * lb + p.d * ld;
        }

        /// <summary>The bone's world position in Unity space, through the skeleton's transform.</summary>
        public Vector3 GetWorldPosition(Transform transform)
        {
            return transform.TransformPoint(new Vector3(worldX, worldY, 0));
        }

        public override string ToString() { return Data.Name; }
    }

    public class Skeleton
    {
        public SkeletonData Data { get; }
        public ExposedList<Bone> Bones { get; } = new ExposedList<Bone>();
        public bool FlipX;
        public float ScaleX = 1, ScaleY = 1, X, Y;

        public Skeleton(SkeletonData data)
        {
            Data = data;
            foreach (var boneData in data.Bones)
            {
                Bone parent = boneData.Parent == null ? null : Bones.Items[Array.IndexOf(data.Bones.Items, boneData.Parent)];
                var bone = new Bone(boneData, this, parent);
                parent?.Children.Add(bone);
                Bones.Add(bone);
            }
            UpdateWorldTransform();
        }

        /// <summary>
        /// A null name gives null here, since no bone name matches it; Spine's FindBone throws
        /// ArgumentNullException instead.
        /// </summary>
        public Bone FindBone(string boneName) { return Array.Find(Bones.Items, b => b.Data.Name == boneName); }

        // The host's skeleton data holds no skins, so every name is one Spine does not find.
        public void SetSkin(string skinName)
        {
            throw new ArgumentException("Skin not found: " + skinName, nameof(skinName));
        }

        public void UpdateWorldTransform()
        {
            foreach (var bone in Bones) bone.UpdateWorldTransform();
        }
    }
}
