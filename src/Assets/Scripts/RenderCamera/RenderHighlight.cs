/*
 * Draws an outline post-effect around chosen objects for this camera. Highlight requests arrive
 * through RenderEvents listeners registered in Awake. RenderEvent_SendHighlightedObjects rebuilds
 * index-paired lists of mesh filters and materials from each object's children. OnRenderImage
 * draws every listed mesh into a single-channel temporary texture with pass 1 of a copy of
 * highlightMaterial, then composites the source image through pass 2, using that texture as
 * _Silhouette. The enable and disable events only toggle a flag read when new requests arrive, so
 * already stored lists keep rendering until the next request. Start must run before the first
 * frame that has meshes, because it creates the working material.
 */
using System.Collections.Generic;
using System.Linq;
using MBEvents;
using UnityEngine;

namespace Wytchwood
{
    namespace Render
    {
        [RequireComponent(typeof(Camera))]
        public class RenderHighlight : TimeScaleIndependentUpdate
        {
            /// <summary>
            /// Serialized, so it shows in the inspector; the send handler clears it, and
            /// OnRenderImage only checks it for null.
            /// </summary>
            [SerializeField]
            private List<GameObject> highlightedObjects = new List<GameObject>();

            /// <summary>
            /// Paired by index with highlightMaterials: entry i of each list describes one mesh,
            /// and OnRenderImage reads highlightMaterials[i] for every mesh entry i.
            /// </summary>
            private List<MeshFilter> highlightMeshes = new List<MeshFilter>();
            private List<Material> highlightMaterials = new List<Material>();

            /// <summary>
            /// Set by the disable event; while true, each new highlight request clears the lists
            /// and adds nothing.
            /// </summary>
            private bool dontRenderHighlights = false;

            public Material highlightMaterial;

            /// <summary>
            /// Shader property IDs cached in Start, so per-frame calls avoid string lookups.
            /// </summary>
            private int _silhouetteID;
            private int _colorID;

            private Material drawMaterial;

            protected override void Awake()
            {
                base.Awake();
                // Opts this component out of the base class's pausing.
                this.pauseWhenGameIsPaused = false;
				
				// Single-object and list requests both end in RenderEvent_SendHighlightedObjects.
				MonoBehaviourSingleton<RenderEvents>.Instance.SendHighlightedObject.AddListener(RenderEvent_SendHighlightedObject);
				MonoBehaviourSingleton<RenderEvents>.Instance.SendHighlightedObjects.AddListener(RenderEvent_SendHighlightedObjects);

				MonoBehaviourSingleton<RenderEvents>.Instance.DisableHighlights.AddListener(RenderEvent_DisableHighlight);
				MonoBehaviourSingleton<RenderEvents>.Instance.EnableHighlights.AddListener(RenderEvent_EnableHighlight);
            }

            protected override void Update()
            {
                base.Update();
            }

            void Start()
            {
                // Works on a copy, so the per-mesh texture settings made while rendering do not
                // change the highlightMaterial asset.
                drawMaterial = new Material(highlightMaterial);

                _silhouetteID = Shader.PropertyToID("_Silhouette");
                _colorID = Shader.PropertyToID("_Color");
            }

            public void RenderEvent_DisableHighlight()
            {
                dontRenderHighlights = true;
            }

            public void RenderEvent_EnableHighlight()
            {
                dontRenderHighlights = false;
            }

            void OnRenderImage(RenderTexture source, RenderTexture destination)
            {
                // With no lists, the image passes through unchanged.
                if (highlightedObjects == null || highlightMeshes == null)
                {
                    Graphics.Blit(source, destination);
                    return;
                }

                if (highlightMeshes.Count > 0)
                {
                    // R8 gives one channel at the source's size with no depth buffer; clearing to
                    // black leaves only the drawn meshes marked in the silhouette.
                    RenderTexture outline = RenderTexture.GetTemporary(source.width, source.height, 0, RenderTextureFormat.R8);
                    Graphics.SetRenderTarget(outline);
                    GL.Clear(false, true, Color.black);

                    for (int i = 0; i < highlightMeshes.Count; i++)
                    {
                        if (highlightMeshes[i] == null)
                        {
                            Graphics.Blit(source, destination);
                            break;
                        }

                        // Gives pass 1 this mesh's material texture, scale and offset before the
                        // mesh is drawn into outline at its world transform.
                        drawMaterial.mainTexture = highlightMaterials[i].mainTexture;
                        drawMaterial.mainTextureScale = highlightMaterials[i].mainTextureScale;
                        drawMaterial.mainTextureOffset = highlightMaterials[i].mainTextureOffset;
                        drawMaterial.SetPass(1);
                        Graphics.DrawMeshNow(highlightMeshes[i].sharedMesh, highlightMeshes[i].transform.localToWorldMatrix);

                        // Set on every iteration, but the composite after the loop sees only the
                        // last values; realtimeSinceStartup is divided by 10, so 25 seconds
                        // reaches the shader as 2.5.
                        drawMaterial.SetTexture(_silhouetteID, outline);
                        drawMaterial.SetColor(_colorID, Engine.Instance.HighlightProperties.ItemHighlightColor);
                        drawMaterial.SetFloat("_RealTimeSinceStartup", realtimeSinceStartup / 10);

                        // Resets the tiling so the later full-screen Blit is not drawn with the
                        // last mesh's scale and offset.
                        drawMaterial.mainTextureScale = Vector2.one;
                        drawMaterial.mainTextureOffset = Vector2.zero;
                    }

                    // Pass 2 combines the source with the silhouette texture into destination.
                    Graphics.Blit(source, destination, drawMaterial, 2);

                    // Drops the reference before the temporary texture is returned to the pool, so
                    // the material does not keep pointing at it.
                    drawMaterial.SetTexture(_silhouetteID, null);
                    RenderTexture.ReleaseTemporary(outline);
                }
                else
                {
                    Graphics.Blit(source, destination);
                }
            }

            private void RenderEvent_SendHighlightedObject(GameObject highlightableObject)
            {
				// This player flag blocks single-object requests only; list requests skip this
				// check.
				if (Player.Instance.disableHighlights) { return; }
                RenderEvent_SendHighlightedObjects(new List<GameObject>() { highlightableObject });
            }

            private void RenderEvent_SendHighlightedObjects(List<GameObject> highlightableObjects)
            {
                // Clears before the flag and null checks, so a disabled state or a null list
                // removes any current highlight.
                highlightedObjects.Clear();
                highlightMeshes.Clear();
                highlightMaterials.Clear();

                if (dontRenderHighlights || highlightableObjects == null)
                {
                    return;
                }

                // Reused buffers; the list overload of GetComponentsInChildren refills them in
                // place for each object.
                tempRenderers.Clear();
                tempFilters.Clear();

                foreach (GameObject highlightableObject in highlightableObjects)
                {
                    if (highlightableObject == null) continue;

                    // Passing true also finds components on inactive children, which are kept
                    // below only if active or carrying HighlightWhileDisabled.
                    highlightableObject.GetComponentsInChildren<MeshFilter>(true, tempFilters);
                    highlightableObject.GetComponentsInChildren<MeshRenderer>(true, tempRenderers);

                    // Counts are compared before the active filter, so an object with two filters
                    // and one renderer is skipped entirely.
                    if (tempFilters.Count != tempRenderers.Count)
                    {
                        Debug.LogError(highlightableObject.name + " has an uneven amount of Mesh Filters and Mesh Renderers! It won't be highlighted!");
                        continue;
                    }

                    foreach (var filter in tempFilters)
                    {
                        if (filter == null) { continue; }
                        if (filter.gameObject.activeInHierarchy || filter.TryGetComponent<HighlightWhileDisabled>(out var h2))
                        {
                            highlightMeshes.Add(filter);
                        }
                    }
                    foreach (var renderer in tempRenderers)
                    {
                        if (renderer == null) { continue; }
                        if (renderer.gameObject.activeInHierarchy || renderer.TryGetComponent<HighlightWhileDisabled>(out var h3))
                        {
                            // A HighlightSubstituteMaterial on the renderer supplies the material
                            // used in place of the renderer's shared material.
                            HighlightSubstituteMaterial substituteMaterial = renderer.GetComponent<HighlightSubstituteMaterial>();
                            if (substituteMaterial == null)
                            {
                                highlightMaterials.Add(renderer.sharedMaterial);
                            }
                            else
                            {
                                highlightMaterials.Add(substituteMaterial.Material);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Scratch lists reused across requests, so no new lists are allocated per call.
            /// </summary>
            private List<MeshFilter> tempFilters = new List<MeshFilter>();
            private List<MeshRenderer> tempRenderers = new List<MeshRenderer>();
        }
    }
}
