using RoR2;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AllyClarity.Hooks {
    internal static class OutlineHooks {
        /// <summary>
        /// The object the pre-render highlight request is made for.
        /// </summary>
        private static UnityEngine.Object requester;

        public static void Init(UnityEngine.Object requester) {
            // The same object must be used to add and release the request, or the release won't
            // match.
            OutlineHooks.requester = requester;

            // Applies the setting at startup; later changes go through the SettingChanged handler.
            UpdateRequest();

            PluginConfig.OutlineAllies.SettingChanged += OutlineAllies_SettingChanged;
            OutlineHighlight.onPreRenderOutlineHighlight += OutlineHighlight_onPreRenderOutlineHighlight;
        }

        private static void OutlineAllies_SettingChanged(object sender, EventArgs e) => UpdateRequest();

        /// <summary>
        /// Keeps the outline pass running for as long as allies are to be outlined.
        /// </summary>
        private static void UpdateRequest() {
            if(PluginConfig.OutlineAllies.Value) OutlineHighlight.AddPreRenderHighlightRequest(requester);
            else OutlineHighlight.ReleasePreRenderHighlightRequest(requester);
        }

        /// <summary>
        /// Adds an outline to every visible allied body that isn't a player and isn't highlighted already, in its color for the local user.
        /// </summary>
        private static void OutlineHighlight_onPreRenderOutlineHighlight(OutlineHighlight outlineHighlight) {
            // Checked again here, because the pre-render event stays subscribed when the option is
            // off.
            if(!PluginConfig.OutlineAllies.Value) return;

            CameraRigController cameraRig = outlineHighlight.sceneCamera.cameraRigController;
            // Cameras without a local viewer, such as spectator or menu cameras, get no outlines.
            if(!cameraRig || cameraRig.localUserViewer == null) return;

            // The viewer's master may be null; then every ally gets the teammate color.
            CharacterMaster viewerMaster = cameraRig.localUserViewer.cachedMaster;

            List<CharacterModel> models = InstanceTracker.GetInstancesList<CharacterModel>();
            for(int i = 0; i < models.Count; i++) {
                CharacterModel model = models[i];

                CharacterBody body = model.body;
                // Players are excluded, so only summons and unowned allies are outlined.
                if(!body || !AllyUtil.IsAlly(body) || body.isPlayerControlled) continue;

                // Invisible and cloaked models are skipped, so an outline never reveals them.
                if(model.visibility == VisibilityLevel.Invisible || model.visibility == VisibilityLevel.Cloaked) continue;

                // A model already highlighted by the game keeps that highlight instead of getting
                // a second outline.
                if(model.TryGetComponent(out Highlight highlight) && highlight.enabled && highlight.isOn) continue;

                Color color = AllyUtil.GetColor(body, viewerMaster);

                foreach(CharacterModel.RendererInfo info in model.baseRendererInfos) {
                    Renderer renderer = info.renderer;

                    // Renderers that ignore overlays, are disabled or are inactive would outline
                    // nothing visible, so they are skipped.
                    if(info.ignoreOverlays || !renderer || !renderer.enabled || !renderer.gameObject.activeInHierarchy) continue;

                    outlineHighlight.AddHighlight(renderer, color);
                }
            }
        }
    }
}
