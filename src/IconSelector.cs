/*
 * Keeps an inventory of up to five icon sprites, lets a controller move a highlight across them
 * and pick two in turn, then turns the pair into a number and at most one effect. Start seeds two
 * random icons, draws the inventory and highlight, and builds the effect table. Each pick goes
 * through SelectIcon: the first of a pair fills the left display, and the second fills the right,
 * computes the result and applies the effect found from both icons' positions in iconLibrary. The
 * Is*Active and value properties expose the latest effect to other scripts, and AddNewIcon clears
 * the pair when one of its sprites drops out of the inventory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IconSelector : MonoBehaviour
{
    /// <summary>
    /// Inventory slot images; slot i shows ownedIcons[i] and is hidden when there is no icon for
    /// it.
    /// </summary>
    public Image[] inventoryIcons;
    /// <summary>
    /// Highlight images, one per slot; UpdateSelectorUI lights only the one at selectorX.
    /// </summary>
    public Image[] selectorOverlays;
    public Image leftIconDisplay;      // 左の選択アイコン
    public Image rightIconDisplay;     // 右の選択アイコン
    public TextMeshProUGUI resultText;  // 計算結果
    [Header("Effect Display")]
    public TextMeshProUGUI healEffectText;
    public TextMeshProUGUI burnEffectText;
    public TextMeshProUGUI damageReductionEffectText;
    public TextMeshProUGUI stunEffectText;

    public List<Sprite> ownedIcons = new List<Sprite>();
    /// <summary>
    /// Inventory slot of the previous pick, -1 when none; SelectIcon ignores a pick of the same
    /// slot twice in a row, including across the end of one pair and the start of the next.
    /// </summary>
    private int lastSelectedIndex = -1;
    private int firstIconIndex = -1; // iconLibrary 上での左アイコン番号
    private int secondIconIndex = -1; // 同上、右アイコン番号


    [Header("Icon Data")]
    public List<Sprite> iconLibrary; // アイコンを登録

    private int selectorIndex = 0;
    /// <summary>
    /// Its parity decides the side: an even count fills the left display, an odd count fills the
    /// right and completes the pair.
    /// </summary>
    private int selectedCount = 0;    // 現在選択したアイコン数
    private int currentSelectorIndex = 0;
    private float result = 0;

    /* コントローラー用 */
    private int selectorX = 0;

    /// <summary>
    /// Seconds that must pass after a move before the D-pad can move again; moveTimer resets only
    /// on a move that lands, so holding the pad repeats every 0.2 s.
    /// </summary>
    private float moveCooldown = 0.2f;
    private float moveTimer = 0f;
    //入力処理用クールダウンタイマー
    public AudioClip buttonMoveSound;
    public AudioClip decideSound;
    public GameObject weaponCanvas;

    public AudioClip healSound;
    public AudioClip burnSound;
    public AudioClip shieldSound;
    public AudioClip stunSound;
    private AudioSource audioSouce;

    //　効果取得
    public bool IsHealActive => hasHeal;
    public bool IsBurnActive => hasBurn;
    public bool IsStunActive => hasStun;
    public bool IsShieldActive => hasDamageReduction;

    //数値取得
    public float HealAmount => healValue;
    public float BurnDamage => burnDamage;
    public float StunDuration => stunDuration;
    public float DamageReductionRate => damageReductionPercent;

    //効果
    public bool hasHeal = false;
    public float healValue;

    public bool hasBurn = false;
    public float burnDamage;

    public bool hasDamageReduction = false;
    public float damageReductionPercent;

    public bool hasStun = false;
    public float stunDuration;


    /// <summary>
    /// Effect table keyed by left library position * 60 + right library position, the same key
    /// ApplyEffect builds; a pair with no entry grants nothing.
    /// </summary>
    private Dictionary<int, DerivationEffect> effectMap = new Dictionary<int, DerivationEffect>();
    private enum EffectType { Heal, Burn, Shield, Stun }
    /// <summary>
    /// One table entry: which effect a pair grants and its amount, shown by ApplyEffect as heal
    /// points, burn damage, shield percent or stun seconds.
    /// </summary>
    private class DerivationEffect
    {
        public EffectType type;
        public float value;
        public DerivationEffect(EffectType type, float value)
        {
            this.type = type;
            this.value = value;
        }
    }

    void Start()
    {
        audioSouce = GetComponent<AudioSource>();

        // The effect table is built here as well, before Update can let any pair be completed.
        AddRandomIcons(2);
        UpdateInventoryUI();
        UpdateSelectorUI();
        resultText.text = "";
        InitializeEffects(); // 初期化
        HideAllEffectTexts(); // 起動時に非表示
    }


    void AddRandomIcons(int count)
    {
        // iconLibrary needs at least one sprite, since Next(0) returns 0 and indexing an empty
        // list throws; repeats are allowed, so one sprite can fill several slots.
        System.Random rng = new System.Random();
        for (int i = 0; i < count; i++)
        {
            int randomIndex = rng.Next(iconLibrary.Count);
            Sprite randomIcon = iconLibrary[randomIndex];
            AddNewIcon(randomIcon);
        }
    }


    void Update()
    {
        // Input only counts while the weapon canvas is shown, and moveTimer does not advance while
        // it is hidden.
        if (weaponCanvas.activeSelf == false) { return; }

        moveTimer += Time.deltaTime;

        HandleInput();
    }

    void HandleInput()
    {
        // GetAxisRaw skips input smoothing, so any nonzero reading on this axis tries a move.
        float x = Input.GetAxisRaw("D_PAD");

        // 連続入力防止
        if (moveTimer >= moveCooldown)
        {
            if (x > 0)
                TryMoveSelector(1);
            else if (x < 0)
                TryMoveSelector(-1);
        }

        if (Input.GetKeyDown(KeyCode.JoystickButton0))
        {
            // The confirm button is ignored when the highlight sits past the owned icons, which
            // keeps SelectIcon's index in range.
            if (ownedIcons.Count > 0 && selectorX < ownedIcons.Count)
            {
                audioSouce.PlayOneShot(decideSound);
                SelectIcon(selectorX);
            }
        }
    }

    void TryMoveSelector(int dx)
    {
        // Moves one slot and stops at the ends without wrapping; a blocked move leaves moveTimer
        // running, so the next valid press moves at once.
        int targetX = selectorX + dx;
        if (targetX >= 0 && targetX < ownedIcons.Count)
        {
            selectorX = targetX;
            currentSelectorIndex = targetX;
            UpdateSelectorUI();
            moveTimer = 0f;
            audioSouce.PlayOneShot(buttonMoveSound);
        }
    }

    void SelectIcon(int index)
    {
        // A repeat of the last slot does nothing and does not advance selectedCount.
        if (index == lastSelectedIndex) return;

        // For example, picking slot 1 then slot 3, whose sprites sit at library positions 2 and 1,
        // puts the first on the left and the second on the right, giving key 121 and a result of
        // about 0.43.
        if (selectedCount % 2 == 0)
        {
            leftIconDisplay.sprite = ownedIcons[index];
            firstIconIndex = GetIconLibraryIndex(ownedIcons[index]);
        }
        else
        {
            rightIconDisplay.sprite = ownedIcons[index];
            secondIconIndex = GetIconLibraryIndex(ownedIcons[index]);


            result = GetResultValue(firstIconIndex, secondIconIndex);

            Debug.Log("Result: " + result);

            resultText.text = result.ToString("0.0");

            // Only runs on the second pick, so the effect changes once per completed pair.
            ApplyEffect(firstIconIndex, secondIconIndex);
        }

        lastSelectedIndex = index;
        selectedCount++;
    }

    public float ResultNumber()
    {
        return result;
    }

    /// <summary>
    /// Looks up by library position, not by inventory slot.
    /// </summary>
    public Sprite GetIconA(int index)
    {
        return iconLibrary[index];
    }

    int GetIconLibraryIndex(Sprite sprite)
    {
        return iconLibrary.IndexOf(sprite);
    }

    /// <summary>
    /// Linear scale: score = a * 60 + b and each score step adds 9.9 / 3599, about 0.00275, so
    /// score 0 gives 0.1 and score 3599 gives 10. For a = 2, b = 1 the score is 121 and the result
    /// about 0.433, shown as 0.4.
    /// </summary>
    float GetResultValue(int a, int b)
    {
        float min = 0.1f;
        float max = 10f;
        int maxScore = 3600;

        // スコア → 数値 の線形変換
        float step = (max - min) / (maxScore - 1);
        int score = a * 60 + b;
        return min + (score * step);
    }

    void ApplyEffect(int a, int b)
    {
        int key = a * 60 + b;
        // Clearing every flag and value first leaves at most one effect active after a pair, and
        // none at all when the key has no entry.
        hasHeal = hasBurn = hasDamageReduction = hasStun = false;
        healValue = burnDamage = damageReductionPercent = stunDuration = 0f;

        // 全て非表示にしてから、必要に応じて表示
        HideAllEffectTexts();

        if (effectMap.TryGetValue(key, out var effect))
        {
            Debug.Log($"Effect Found: Key = {key}, Type = {effect.type}, Value = {effect.value}");

            switch (effect.type)
            {
                case EffectType.Heal:
                    hasHeal = true;
                    healValue = effect.value;
                    healEffectText.text = $"Heal +{healValue}";
                    healEffectText.gameObject.SetActive(true);
                    audioSouce.PlayOneShot(healSound);
                    break;
                case EffectType.Burn:
                    hasBurn = true;
                    burnDamage = effect.value;
                    burnEffectText.text = $"Burn {burnDamage}";
                    burnEffectText.gameObject.SetActive(true);
                    audioSouce.PlayOneShot(burnSound);
                    break;
                case EffectType.Shield:
                    hasDamageReduction = true;
                    damageReductionPercent = effect.value;
                    damageReductionEffectText.text = $"Shield {damageReductionPercent}%";
                    damageReductionEffectText.gameObject.SetActive(true);
                    audioSouce.PlayOneShot(shieldSound);
                    break;
                case EffectType.Stun:
                    hasStun = true;
                    stunDuration = effect.value;
                    // Stun values step by 2/9, so the text rounds to one decimal while
                    // stunDuration keeps the full value.
                    stunEffectText.text = $"Stun {stunDuration:0.0}s";
                    stunEffectText.gameObject.SetActive(true);
                    audioSouce.PlayOneShot(stunSound);
                    break;
            }
        }
        else
        {
            Debug.Log($"No effect for Key = {key}");
        }
    }

    void HideAllEffectTexts()
    {
        healEffectText.gameObject.SetActive(false);
        burnEffectText.gameObject.SetActive(false);
        damageReductionEffectText.gameObject.SetActive(false);
        stunEffectText.gameObject.SetActive(false);
    }

    void InitializeEffects()
    {
        effectMap.Clear();

        // Builds 40 entries; entry y goes to the pair (y / 6, y % 6), so left positions 0 to 6
        // meet right positions 0 to 5, and y / 10 picks the type: 0–9 Heal, 10–19 Burn, 20–29
        // Shield, 30–39 Stun. For example y = 13 gives pair (2, 1), key 121, Burn 16.
        for (int y = 0; y < 40; y++)
        {
            int i = y / 6;
            int j = y % 6;
            int key = i * 60 + j;
            EffectType type = (EffectType)(y / 10);
            float value;
            // Within a type the value grows over its ten entries: Heal 5 to 14, Burn 10 to 28,
            // Shield 10 to 100, Stun 1.0 to 3.0.
            switch (type)
            {
                case EffectType.Heal:
                    value = 5 + y;
                    break;
                case EffectType.Burn:
                    value = 10 + (y - 10) * 2;
                    break;
                case EffectType.Shield:
                    value = 10 + (y - 20) * 10;
                    break;
                case EffectType.Stun:
                    value = 1 + (y - 30) * (2f / 9f);
                    break;
                default:
                    value = 0;
                    break;
            }

            effectMap[key] = new DerivationEffect(type, value);
        }
    }

    public void AddNewIcon(Sprite newIcon)
    {
        // At most five icons are kept; a new one past that drops the oldest at slot 0 and shifts
        // the rest one slot left.
        if (ownedIcons.Count < 5)
        {
            ownedIcons.Add(newIcon);
            Debug.Log(ownedIcons.Count);
        }
        else
        {
            Sprite removedIcon = ownedIcons[0];
            ownedIcons.RemoveAt(0);
            ownedIcons.Add(newIcon);

            // 🔁 左右アイコンに現在の最左端が使われていたら非表示にする
            if (leftIconDisplay.sprite == removedIcon || rightIconDisplay.sprite == removedIcon)
            {
                leftIconDisplay.sprite = null;
                rightIconDisplay.sprite = null;
                result = 0;
                resultText.text = "";
                hasHeal = hasBurn = hasDamageReduction = hasStun = false;
                healValue = burnDamage = damageReductionPercent = stunDuration = 0f;
                selectedCount = 0;
                lastSelectedIndex = -1;
                HideAllEffectTexts();
            }
        }
        UpdateInventoryUI(); // UI更新
    }

    void UpdateInventoryUI()
    {
        for (int i = 0; i < inventoryIcons.Length; i++)
        {
            if (i < ownedIcons.Count && ownedIcons[i] != null)
            {
                inventoryIcons[i].sprite = ownedIcons[i];
                inventoryIcons[i].enabled = true;
            }
            else
            {
                inventoryIcons[i].enabled = false;
            }
        }
    }

    void UpdateSelectorUI()
    {
        // Every overlay is switched off first so that at most one is lit afterwards.
        for (int i = 0; i < selectorOverlays.Length; i++)
            selectorOverlays[i].enabled = false;

        if (selectorX < selectorOverlays.Length && selectorX < ownedIcons.Count)
        {
            if (ownedIcons[selectorX] != null)
            {
                selectorOverlays[selectorX].enabled = true;
            }
        }
    }

}
