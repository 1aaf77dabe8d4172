/*
 * Draws a monster's health, shield and mana bars and keeps them above it. Each frame, Update
 * rebuilds every layer from the monster's values. The layers are current health and shield, and a
 * blinking preview of a pending hit or heal set by ShowDamagePreview or ShowHealPreview. Below
 * them sit a damage bar that drains after a short delay and a mana bar that eases toward the real
 * value. Init links the bar and its BuffView to the monster; Cleanup unlinks them, after which
 * Update does nothing.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour {
    [SerializeField]
    float AdjustmentSpeed = 10f;
    [SerializeField]
    float AdjustmentDelay = 0.2f;
    [SerializeField]
    Vector3 Offset = new Vector3(0, 15f, -40f);

    [SerializeField]
    tk2dSlicedSprite ShieldBorder;
    [SerializeField]
    tk2dSlicedSprite ShieldBackground;
    [SerializeField]
    tk2dSlicedSprite Health;
    [SerializeField]
    tk2dSlicedSprite Shield;
    [SerializeField]
    tk2dSlicedSprite Preview;
    [SerializeField]
    tk2dSlicedSprite ShieldPreview;
    [SerializeField]
    tk2dSlicedSprite CriticalShieldPreview;
    [SerializeField]
    tk2dSlicedSprite CriticalPreview;
    [SerializeField]
    tk2dSlicedSprite Damage;
    [SerializeField]
    tk2dSlicedSprite ShieldDamage;
    [SerializeField]
    tk2dSlicedSprite Mana;
    [SerializeField]
    tk2dSlicedSprite DispensableMana;
    public BuffView BuffView;
    public bool IsChampion = false;

    public tk2dSprite WeaknessPreview;
    public tk2dSprite ResistancePreview;

    Monster monster;
    /// <summary>
    /// Seconds a drop has been waiting. The lagging bars start to shrink once this exceeds
    /// AdjustmentDelay, and it resets when they catch up.
    /// </summary>
    float damageAdjustmentTime = 0;

    int previewDamage;
    int previewCritDamage;
    float previewCritChance;
    int previewHeal;
    /// <summary>
    /// The mana fraction being drawn. It can exceed 1, and the excess goes to DispensableMana.
    /// </summary>
    float currentlyDisplayedMana;

    public void Init(Monster monster) {
        this.monster = monster;
        monster.HealthBar = this;
        UpdatePosition();
        Health.scale = Vector3.one;
        Damage.scale = Vector3.one;
        Shield.scale = new Vector3(0, 1, 1);
        ShieldDamage.scale = new Vector3(0, 1, 1);
        BuffView.Init(monster);
        // Starts full, so the bar eases to the real value over the first frames.
        currentlyDisplayedMana = 1;

        WeaknessPreview.gameObject.SetActive(false);
        ResistancePreview.gameObject.SetActive(false);
    }

    public void Hide() {
        gameObject.SetActive(false);
        damageAdjustmentTime = 0;
        // A zero-width damage bar is never above health, so on the next Update it snaps to current
        // health instead of draining from an old width.
        Damage.scale = new Vector2(0, 1);
    }

    public void Cleanup() {
        if (monster != null) {
            monster.HealthBar = null;
        }
        monster = null;
        gameObject.SetActive(false);
        BuffView.CleanUp();
    }

    public void ShowDamagePreview(int damage, int critDamage, float critChance, bool isWeak, bool isResistant) {
        previewDamage = damage;
        previewCritDamage = critDamage;
        previewCritChance = critChance;
        ResistancePreview.gameObject.SetActive(isResistant);
        WeaknessPreview.gameObject.SetActive(isWeak);
    }

    public void ShowHealPreview(int heal) {
        previewHeal = heal;
    }

    public void ClearPreview() {
        previewDamage = 0;
        previewCritDamage = 0;
        previewCritChance = 0;
        previewHeal = 0;
        ResistancePreview.gameObject.SetActive(false);
        WeaknessPreview.gameObject.SetActive(false);
    }

    void Update() {
        if (monster == null) {
            return;
        }
        // Both are fractions of MaxHealth, so the shield is measured on the health scale.
        float health = monster.CurrentHealth / (float)monster.MaxHealth;
        float shield = monster.Shield / (float)monster.MaxHealth;
        if (shield > 0) {
            // Any non-zero value is widened to at least 1/dimensions.x, one unit of width, so a
            // tiny amount stays visible. Example: a width of 50 and health of 0.01 give 0.02.
            if (shield < 1 / Shield.dimensions.x) {
                shield = 1 / Shield.dimensions.x;
            }
        }

        // health
        Vector3 scale = Health.scale;
        scale.x = health;
        if (health > 0) {
            if (health < 1 / Health.dimensions.x) {
                scale.x = 1 / Health.dimensions.x;
            }
        }

        // preview
        if (previewDamage > 0) {
            // Damage comes out of the shield first and only the rest from health. Example:
            // MaxHealth 100, shield 20, health 60 and a hit of 30 — the shield takes 0.2, health
            // takes 0.1, and CriticalPreview ends at 0.5.
            float previewDamagePart = previewDamage / (float)monster.MaxHealth;
            float damageFromShield = Mathf.Min(shield, previewDamagePart);
            previewDamagePart -= damageFromShield;
            if (previewDamagePart > 0) {
                if (previewDamagePart < 1 / Preview.dimensions.x) {
                    previewDamagePart = 1 / Preview.dimensions.x;
                }
            }

            // Layers from back to front: Preview at full current health, CriticalPreview at health
            // after a normal hit, Health at health after a critical hit.
            Preview.scale = Utils.VectorChangeX(scale, health);
            float blink = (Mathf.Sin(Time.time * 10) * 0.12f);
            Preview.color = new Color(0.5f, 0.2f + blink, 0f);

            ShieldPreview.scale = Utils.VectorChangeX(scale, shield);

            float critHealthValue = Mathf.Max(0, health - previewDamagePart);
            if (critHealthValue > 0) {
                if (critHealthValue < 1 / Health.dimensions.x) {
                    critHealthValue = 1 / Health.dimensions.x;
                }
            }


            // critical preview
            float critPreviewDamagePart = previewCritDamage / (float)monster.MaxHealth;
            float critDamageFromShield = Mathf.Min(shield, critPreviewDamagePart);
            critPreviewDamagePart -= critDamageFromShield;
            if (critPreviewDamagePart > 0) {
                if (critPreviewDamagePart < 1 / CriticalPreview.dimensions.x) {
                    critPreviewDamagePart = 1 / Preview.dimensions.x;
                }
            }

            CriticalPreview.scale = Utils.VectorChangeX(scale, critHealthValue);
            // A crit chance of 0.5 or more gives full blinking; a chance of 0 keeps the crit
            // colours steady.
            float critHealthBlinkIntensity = Mathf.Clamp01(previewCritChance * 2);
            float critHealthBlinkRed = 1 - (1 - ((Mathf.Sin(Time.time * 10 / 3) * 0.5f) + 0.5f)) * critHealthBlinkIntensity;
            CriticalPreview.color = new Color(0.5f, 0.3f + 0.2f * critHealthBlinkRed, 0.2f + 0.3f * critHealthBlinkRed);
            CriticalShieldPreview.color = Color.Lerp(ShieldPreview.color, Shield.color, critHealthBlinkRed);
            CriticalShieldPreview.scale = Utils.VectorChangeX(scale, shield - damageFromShield);

            // Continuing the example, a crit of 60 takes all 0.2 of shield and 0.4 of health. That
            // leaves Health at 0.2 and the shield bar at 0.
            critHealthValue = Mathf.Max(0, health - critPreviewDamagePart);
            if (critHealthValue > 0) {
                if (critHealthValue < 1 / Health.dimensions.x) {
                    critHealthValue = 1 / Health.dimensions.x;
                }
            }

            Health.scale = new Vector3(critHealthValue, 1, 1);
            Shield.scale = Utils.VectorChangeX(Shield.scale, shield - critDamageFromShield);

        // healing preview or no preview
        } else {
            if (previewHeal > 0){
                // The heal preview is capped at a full bar.
                float previewHealPart = Mathf.Clamp01(health + (previewHeal / (float)monster.MaxHealth));
                Preview.scale = new Vector3(previewHealPart, 1, 1);
                float blink = (Mathf.Sin(Time.time * 10) * 0.12f);
                Preview.color = new Color(0.3f + blink * 0.3f, 0.4f + blink * 0.3f, 0f);
            } else {
                Preview.scale = Vector3.zero;
            }

            // With no damage preview, the crit bars collapse and Health and Shield show the real
            // values.
            Health.scale = scale;
            ShieldPreview.scale = Vector3.zero;
            CriticalPreview.scale = Vector3.zero;
            CriticalShieldPreview.scale = Vector3.zero;
            Shield.scale = Utils.VectorChangeX(Shield.scale, shield);
        }

        // damage
        float currentShield = ShieldDamage.scale.x;
        float currentHealth = Damage.scale.x;
        if (shield < currentShield) {
            damageAdjustmentTime += Time.deltaTime;
            if (damageAdjustmentTime > AdjustmentDelay) {
                currentShield = Mathf.Max(shield, currentShield - AdjustmentSpeed * Time.deltaTime);
            }
        } else {
            if (health < currentHealth) {
                damageAdjustmentTime += Time.deltaTime;
                if (damageAdjustmentTime > AdjustmentDelay) {
                    currentHealth = Mathf.Max(health, currentHealth - AdjustmentSpeed * Time.deltaTime);
                }
            } else {
                currentShield = shield;
                currentHealth = health;
                damageAdjustmentTime = 0;
            }
        }
        scale.x = currentHealth;
        if (currentHealth > 0) {
            if (currentHealth < 1 / Damage.dimensions.x) {
                scale.x = 1 / Damage.dimensions.x;
            }
        }
        Damage.scale = scale;
        ShieldDamage.scale = Utils.VectorChangeX(ShieldDamage.scale, currentShield);

        // hide shield when there is not
        bool hasShield = shield > 0 || currentShield > 0;
        ShieldBorder.gameObject.SetActive(hasShield);
        ShieldBackground.gameObject.SetActive(hasShield);
        BuffView.transform.localPosition = new Vector3(0, hasShield?2:0, 0);

        // Moves toward the current mana fraction by at most 0.5 per second, in either direction.
        if ((float)monster.CurrentMana / monster.MaxMana != currentlyDisplayedMana){
            currentlyDisplayedMana += Mathf.Min(Mathf.Abs((float)monster.CurrentMana/monster.MaxMana - currentlyDisplayedMana), 0.5f * Time.deltaTime) * 
                                        Mathf.Sign((float)monster.CurrentMana/monster.MaxMana - currentlyDisplayedMana);
        }

        // Example: a fraction of 1.3 fills Mana and shows 0.3 in DispensableMana.
        Mana.scale = new Vector3(Mathf.Min(1, currentlyDisplayedMana), 1, 1);
        DispensableMana.scale = new Vector3(Mathf.Max(0, currentlyDisplayedMana - 1), 1, 1);

        UpdatePosition();
    }

    /// <summary>
    /// Places the bar at the monster's position plus Offset. It is raised by the untrimmed sprite
    /// height times (0.5 + CenterOffset.y), rounded to a whole unit. A champion goes up 12 more
    /// when the enemy list has more than one entry.
    /// </summary>
    void UpdatePosition() {
        Vector3 position =  monster.transform.position;
        position += Offset;

        position.y += Mathf.RoundToInt(monster.Sprite.GetUntrimmedBounds().size.y * (0.5f + monster.CenterOffset.y));
        if (IsChampion && CombatController.Instance.Enemies.Count > 1){
            position.y += 12;
        }

        transform.position = position;
    }
}
