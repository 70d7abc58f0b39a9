// Plain stand-ins for the outside assets the game's scripts use: TextMesh Pro's text, the post-processing stack,
// the lock-on camera, the simple health bar, the EnemyAI base classes, the trail effect and the TV noise camera effect.
// Only the members the game calls, doing their work plainly.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text;
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessEffectSettings : Object
    {
        public bool active = true;
    }

    public class ChromaticAberration : PostProcessEffectSettings { }

    public class PostProcessProfile : Object
    {
        readonly List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            var s = new T();
            settings.Add(s);
            return s;
        }

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = settings.OfType<T>().FirstOrDefault();
            return outSetting != null;
        }
    }

    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }
}

/// <summary>A bar asset: its fill is current / max, kept within 0..1.</summary>
public class SimpleHealthBar : MonoBehaviour
{
    public float fill = 1f;

    public void UpdateBar(float currentValue, float maxValue) => fill = Mathf.Clamp01(currentValue / maxValue);
}

/// <summary>A camera image effect; nothing to compute here.</summary>
public class CameraFilterPack_TV_Noise : MonoBehaviour { }

namespace Tiny
{
    /// <summary>A sword trail effect; nothing to compute here.</summary>
    public class Trail : MonoBehaviour { }
}

namespace ThirdPersonCameraWithLockOn
{
    /// <summary>A lock-on camera: it follows the Player from behind and turns with the right stick (Horizontal2);
    /// Joystick1Button9 locks onto the nearest active Enemy within 20 of the Player, or frees it.</summary>
    public class ThirdPersonCamera : MonoBehaviour
    {
        public enum CamStates { Free, LockOn }

        public CamStates Camstate = CamStates.Free;
        public Vector3 offset = new Vector3(0, 3, -8);
        public float turnSpeed = 120f;
        GameObject target;
        float yaw;

        public CamStates CamS() => Camstate;
        public GameObject LockTarget() => target;

        void Start() => yaw = transform.eulerAngles.y;

        void Update()
        {
            if (Camstate == CamStates.LockOn && (target == null || !target.activeInHierarchy)) Free();
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (Input.GetKeyDown(KeyCode.Joystick1Button9))
            {
                if (Camstate == CamStates.LockOn) Free();
                else if (player != null) LockOn(player);
            }
            if (player == null) return;
            yaw += Input.GetAxisRaw("Horizontal2") * turnSpeed * Time.deltaTime;
            if (Camstate == CamStates.LockOn)
            {
                Vector3 toTarget = target.transform.position - player.transform.position;
                if (toTarget.x != 0 || toTarget.z != 0) yaw = Mathf.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg;
            }
            transform.rotation = Quaternion.Euler(0, yaw, 0);
            transform.position = player.transform.position + transform.rotation * offset;
        }

        void LockOn(GameObject player)
        {
            target = GameObject.FindGameObjectsWithTag("Enemy")
                .Where(e => Vector3.Distance(e.transform.position, player.transform.position) <= 20f)
                .OrderBy(e => Vector3.Distance(e.transform.position, player.transform.position))
                .FirstOrDefault();
            if (target != null) Camstate = CamStates.LockOn;
        }

        void Free()
        {
            Camstate = CamStates.Free;
            target = null;
        }
    }
}

namespace EnemyAI
{
    /// <summary>The AI asset's base of health classes.</summary>
    public abstract class HealthManager : MonoBehaviour
    {
        public bool dead;

        public virtual void TakeDamage(Vector3 location, Vector3 direction, float damage, Collider bodyPart = null, GameObject origin = null) { }
        public virtual void TakeDamage2(Vector3 location, Vector3 direction, float damage, Collider bodyPart = null, GameObject origin = null) { }
        public virtual void TakeDamage3(Vector3 location, Vector3 direction, float damage, Collider bodyPart = null, GameObject origin = null) { }
    }

    /// <summary>A health HUD: SetVisible shows its children for a few seconds.</summary>
    public class HealthBillboardManager : MonoBehaviour
    {
        public float showSeconds = 3f;
        float hideAt;

        void Start() => Show(false);

        public void SetVisible()
        {
            hideAt = Time.time + showSeconds;
            Show(true);
        }

        void Update()
        {
            if (hideAt > 0f && Time.time >= hideAt)
            {
                hideAt = 0f;
                Show(false);
            }
        }

        void Show(bool visible)
        {
            foreach (Transform child in transform) child.gameObject.SetActive(visible);
        }
    }

    /// <summary>The AI asset's state machine; the game only switches it on and off.</summary>
    public class StateController : MonoBehaviour { }
}
