// Stand-in for the game (RoR2, RoR2.UI, EntityStates), which no registry serves: plain data classes
// with the fields the plugin reads, and the few game parts that its hooks wrap. The host fills them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RoR2 {
    public enum TeamIndex { Neutral, Player, Monster }
    public enum VisibilityLevel { Invisible, Cloaked, Revealed, Visible }
    public enum EffectIndex { Invalid = -1 }

    public static class RoR2Application {
        /// <summary>
        /// Raised by the host once the game's content is loaded.
        /// </summary>
        public static Action onLoad;
    }

    public static class InstanceTracker {
        private static class Instances<T> {
            public static readonly List<T> list = new List<T>();
        }

        public static void Add<T>(T instance) => Instances<T>.list.Add(instance);

        public static List<T> GetInstancesList<T>() => Instances<T>.list;
    }

    public class TeamComponent {
        public TeamIndex teamIndex;
    }

    public class MinionOwnership {
        public CharacterMaster ownerMaster;
    }

    public class CharacterMaster : MonoBehaviour {
        public MinionOwnership minionOwnership = new MinionOwnership();
    }

    public class CharacterBody : MonoBehaviour {
        public TeamComponent teamComponent = new TeamComponent();
        public CharacterMaster master;
        public bool isPlayerControlled;
    }

    public class CharacterModel : MonoBehaviour {
        public CharacterBody body;
        public VisibilityLevel visibility = VisibilityLevel.Visible;
        public RendererInfo[] baseRendererInfos = new RendererInfo[0];

        public struct RendererInfo {
            public Renderer renderer;
            public bool ignoreOverlays;
        }
    }

    public class Highlight : MonoBehaviour {
        public bool isOn;
    }

    public class LocalUser {
        public CharacterMaster cachedMaster;
    }

    public static class LocalUserManager {
        public static readonly List<LocalUser> localUsersList = new List<LocalUser>();

        public static LocalUser GetFirstLocalUser() => localUsersList.Count > 0 ? localUsersList[0] : null;
    }

    public class CameraRigController : MonoBehaviour {
        public LocalUser localUserViewer;
    }

    public class SceneCamera : MonoBehaviour {
        public CameraRigController cameraRigController;
    }

    public class OutlineHighlight : MonoBehaviour {
        public static event Action<OutlineHighlight> onPreRenderOutlineHighlight;

        private static readonly HashSet<UnityEngine.Object> requesters = new HashSet<UnityEngine.Object>();

        public SceneCamera sceneCamera;

        /// <summary>
        /// What the last pass outlined, for the host to read.
        /// </summary>
        public readonly List<(Renderer renderer, Color color)> highlights = new List<(Renderer, Color)>();

        public static void AddPreRenderHighlightRequest(UnityEngine.Object requester) => requesters.Add(requester);

        public static void ReleasePreRenderHighlightRequest(UnityEngine.Object requester) => requesters.Remove(requester);

        public void AddHighlight(Renderer renderer, Color color) => highlights.Add((renderer, color));

        /// <summary>
        /// The pre-render step, which the host runs once a frame: the pass runs only while somebody requests it.
        /// </summary>
        public void OnPreRender() {
            highlights.Clear();
            if(requesters.Count > 0) onPreRenderOutlineHighlight?.Invoke(this);
        }
    }

    public static class Language {
        private static readonly Dictionary<string, string> english = new Dictionary<string, string> {
            ["PLAYER_PING_ENEMY"] = "{0} wants to attack {1}."
        };

        /// <summary>
        /// A token it doesn't know is returned as it is.
        /// </summary>
        public static string GetString(string token) => english.TryGetValue(token, out string text) ? text : token;
    }

    public static class Chat {
        public static readonly List<string> log = new List<string>();

        public static void AddMessage(string message) => log.Add(message);
    }

    public static class EffectCatalog {
        private static readonly List<GameObject> prefabs = new List<GameObject>();

        /// <summary>
        /// The host registers the effect prefabs as the game's content loads.
        /// </summary>
        public static EffectIndex Register(GameObject prefab) {
            prefabs.Add(prefab);
            return (EffectIndex)(prefabs.Count - 1);
        }

        public static EffectIndex FindEffectIndexFromPrefab(GameObject prefab) => (EffectIndex)prefabs.IndexOf(prefab);
    }

    public class EffectData {
        public GameObject rootObject;
    }

    public class EffectComponent : MonoBehaviour {
        public EffectIndex effectIndex = EffectIndex.Invalid;
        public EffectData effectData;

        /// <summary>
        /// Runs when a pooled effect goes off again.
        /// </summary>
        public void Reset() => global::On.RoR2.EffectComponent.Invoke(this);
    }
}

namespace RoR2.UI {
    public class PingIndicator : MonoBehaviour {
        public enum PingType { Default, Enemy }

        public PingType pingType;
        public GameObject pingOwner, pingTarget;
        public GameObject[] defaultPingGameObjects = new GameObject[0], enemyPingGameObjects = new GameObject[0];
        public Color defaultPingColor = new Color(0.5f, 0.9f, 1f), enemyPingColor = new Color(0.9f, 0.1f, 0.1f);
        public Color activeColor, pingColor, textBaseColor = new Color(1f, 1f, 1f);
        public Text pingText;

        public void RebuildPing() => global::On.RoR2.UI.PingIndicator.Invoke(this);

        /// <summary>
        /// The game's part of <see cref="RebuildPing"/>, which the IL hook reads and edits.
        /// </summary>
        internal void GameRebuildPing() {
            pingType = pingTarget.GetComponent<CharacterBody>() ? PingType.Enemy : PingType.Default;
            bool enemy = pingType == PingType.Enemy;

            for(int i = 0; i < enemyPingGameObjects.Length; i++) enemyPingGameObjects[i].SetActive(enemy);
            for(int i = 0; i < defaultPingGameObjects.Length; i++) defaultPingGameObjects[i].SetActive(!enemy);

            pingColor = enemy ? enemyPingColor : defaultPingColor;
            activeColor = pingColor;
            pingText.color = textBaseColor * pingColor;

            if(enemy) Chat.AddMessage(string.Format(Language.GetString("PLAYER_PING_ENEMY"), pingOwner.name, pingTarget.name));
        }
    }
}

namespace EntityStates.VagrantMonster {
    public class FireMegaNova {
        public static GameObject novaEffectPrefab;
    }
}

namespace EntityStates.VagrantNovaItem {
    /// <summary>
    /// The game spawns the charge effects when it enters this state; the host hands them in.
    /// </summary>
    public class ChargeState {
        public RoR2.CharacterBody attachedBody;
        public GameObject chargeVfxInstance, areaIndicatorVfxInstance;

        public void OnEnter() => global::On.EntityStates.VagrantNovaItem.ChargeState.Invoke(this);
    }
}
