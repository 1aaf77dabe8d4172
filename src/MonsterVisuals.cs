/*
 * Keeps a monster's sprite shift and its particle effects in step with the monster bound through
 * Init. Update re-applies the shift each frame. When the shift no longer matches the one the
 * particles were built for, UpdateParticles stops the current copies and moves them to
 * runOutParticles so they can finish emitting. It then instantiates fresh copies from the
 * monster's Normal, Light or Dark particle list. Update destroys the run-out copies once none is
 * alive, while OnDisable or Cleanup destroys them at once. ShiftOverride, when not None, takes the
 * place of the monster's own shift.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterVisuals : MonoBehaviour {

    /// <summary>
    /// The shift the current particle copies were built for; UpdateShift compares against it to
    /// decide whether to rebuild them.
    /// </summary>
    protected EShift particlesShift = EShift.None;

    public EShift ShiftOverride { get; set; }
    protected Monster monster;
    protected tk2dSpriteAnimator animator;
    protected tk2dBaseSprite sprite;
    protected List<ParticleSystem> particleEffects = new List<ParticleSystem>();
    protected List<ParticleSystem> runOutParticles = new List<ParticleSystem>();

    protected bool isUI;

    public List<ParticleSystem> ParticleEffects
    {
        get { return particleEffects; }
    }


    public void Init(Monster monster, tk2dSpriteAnimator animator, bool isUI = true)
    {
        this.animator = animator;
        this.isUI = isUI;
        sprite = animator.GetComponent<tk2dBaseSprite>();

        // A different monster, or null, discards all previous effects. Rebinding the same monster
        // only reactivates copies that Disable hid.
        if (this.monster != monster)
        {
            Cleanup();
            if (monster != null)
            {
                UpdateParticles(monster);
                UpdateShift(monster);
            }
        }
        else
        {
            if (monster != null)
            {
                foreach (ParticleSystem particle in particleEffects)
                {
                    particle.gameObject.SetActive(true);
                }
            }
        }

        this.monster = monster;
    }

    private void UpdateParticles(Monster monster)
    {
        // In UI mode particles appear only if the monster allows them in menus. Otherwise
        // particlesShift stays unchanged, so UpdateShift calls this again every frame while the
        // shift differs, without effect.
        if (monster.ShowParticlesInMenus || !isUI)
        {
            List<ParticleSystem> particles = monster.NormalParticles;
            EShift shift = GetShift(monster);


            if (particleEffects.Count != 0)
            {
                runOutParticles.AddRange(particleEffects);
                foreach (ParticleSystem ps in particleEffects)
                {
                    ps.Stop();
                }
                particleEffects.Clear();
            }

            // Light or Dark lists are used only when non-empty. Example: shift Dark with an empty
            // DarkParticles list falls back to NormalParticles.
            if (shift == EShift.Light && monster.LightParticles != null && monster.LightParticles.Count > 0)
            {
                particles = monster.LightParticles;
            }
            else if (shift == EShift.Dark && monster.DarkParticles != null && monster.DarkParticles.Count > 0)
            {
                particles = monster.DarkParticles;
            }

            if (particles != null)
            {
                foreach (ParticleSystem ps in particles)
                {
                    GameObject particleEffect = GameObject.Instantiate(ps.gameObject);
                    particleEffect.SetActive(true);
                    particleEffect.name = ps.name;
                    // Passing false keeps the copy's local transform, and the template's local
                    // position is then copied so each copy sits at the same offset under this
                    // object.
                    particleEffect.transform.SetParent(transform, false);
                    Vector3 vec = (ps).transform.localPosition;
                    particleEffect.transform.localPosition = vec;
                    particleEffects.Add(particleEffect.GetComponent<ParticleSystem>());
                }
            }

            particlesShift = shift;
        }
    }

    void OnDisable()
    {
        ClearRunningOutParticles();
    }

    public EShift GetShift(Monster monster)
    {
        EShift shift = ShiftOverride;
        if (ShiftOverride == EShift.None)
        {
            shift = monster.Shift;
        }

        return shift;
    }

    private void UpdateShift(Monster monster)
    {
        EShift shift = GetShift(monster);

        if (sprite.Shift != shift)
        {
            sprite.Shift = shift;
            // The same sprite id is set again so the sprite redraws with the new shift.
            sprite.SetSprite(sprite.spriteId);
        }

        if (shift != particlesShift)
        {
            UpdateParticles(monster);
        }
    }

    public void Stop()
    {
        foreach (ParticleSystem ps in particleEffects)
        {
            ps.Stop();
        }
    }

    /// <summary>
    /// Does nothing until Init binds a non-null monster.
    /// </summary>
    void Update()
    {
        if (monster != null)
        {
            UpdateShift(monster);

            MonsterParticleOffset offset = monster.GetComponent<MonsterParticleOffset>();
            if (offset != null)
            {
                offset.UpdateParticleOffset(animator, particleEffects);
            }

            foreach (ParticleSystem ps in particleEffects)
            {
                Vector3 scale = ps.transform.localScale;
                ps.transform.localScale = Vector3.zero;
                ps.transform.localScale = scale;
            }

            bool stillRunning = false;
            // Run-out copies are destroyed together, and only once every one of them has stopped
            // being alive.
            if (runOutParticles.Count > 0)
            {

                foreach (ParticleSystem ps in runOutParticles)
                {
                    if (ps.IsAlive())
                    {
                        stillRunning = true;
                        break;
                    }
                }

                if (!stillRunning)
                {
                    ClearRunningOutParticles();
                }
                
            }

        }
    }

    private void ClearRunningOutParticles()
    {
        foreach (ParticleSystem ps in runOutParticles)
        {
            Destroy(ps.gameObject);
        }
        runOutParticles.Clear();
    }

    /// <summary>
    /// Hides the copies without destroying them; Init with the same monster turns them back on.
    /// </summary>
    public void Disable()
    {
        foreach (ParticleSystem particle in particleEffects)
        {
            particle.gameObject.SetActive(false);
        }
    }

    public void Cleanup()
    {
        foreach (ParticleSystem ps in particleEffects)
        {
            Destroy(ps.gameObject);
        }
        
        particleEffects.Clear();
        ClearRunningOutParticles();
        // Unbinding the monster means the next Init with any non-null monster rebuilds the
        // effects.
        monster = null;
    }
}
