/*
 * Drives a tomb's curse particle effect. CreateDisplay adds the effect under the structure model
 * when the cell is cursing and removes it when it is not. Creating it also queues a camera tour
 * and sounds. FrameStepUpdate then sets the particles' transparency every frame from the remaining
 * time of the cell's Cursing action.
 */
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient {
public class ClientTombStructure : ClientStructure {
        
    public ClientTombStructure(RealmState realmState, GridCell cell) : base(realmState, cell) {
    }

    public override void FrameStepUpdate()
    {
        base.FrameStepUpdate();

        // Fade in effects on curse beginning and end
        Transform cursingEffect = TransformHelpers.FindIncludingInactive(Model.transform, "Cursed");
        if (cursingEffect != null)
        {
            CellAction cursingAction = ClientRealmState.GetCellAction(GridCell, CellActionType.Cursing);
            // Alpha follows the remaining time capped at 1. For example, 0.4 gives 255 * 0.4 =
            // 102, any time at or above 1 gives 255, and no Cursing action gives 0, which hides
            // the particles.
            byte alpha = (byte)(255 * (cursingAction != null ? Mathf.Min(1, cursingAction.TimeRemaining) : 0));
            ParticleSystem particleSystem = cursingEffect.GetComponent<ParticleSystem>();
            // The particles are copied out, edited and written back because
            // ParticleSystem.Particle is a struct and GetParticles fills a caller-owned array.
            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystem.particleCount];
            particleSystem.GetParticles(particles);
            for (int i = 0; i < particles.Length; ++i)
            {
                Color32 color = particles[i].color;
                color.a = alpha;
                particles[i].color = color;
            }
            particleSystem.SetParticles(particles, particles.Length);
        }
    }

    public override void CreateDisplay()
    {
        base.CreateDisplay();
        ShowCursingEffect();
    }

    private void ShowCursingEffect()
    {
        Transform cursingEffect = TransformHelpers.FindIncludingInactive(Model.transform, "Cursing");
        // The name check stops a repeated display build on the same model from adding a second
        // effect.
        if (GridCell.IsCursing && cursingEffect == null)
        {
            GameObject particleEffect = Object.Instantiate(ClientRealm.ParticleSettings.TombParticleEffect);
            particleEffect.name = "Cursing";
            particleEffect.transform.parent = Model.transform;
            particleEffect.transform.position = ClientGridCell.Position;

            // Let camera travel with curses targeting kingdom
            var inCurses = ClientRealmState.GetCellActionsInvolving(GridCell, CellActionType.BeingCursed);
            // Only the first BeingCursed action is used: the camera pans here, waits two seconds,
            // then pans to that action's target cell.
            if (inCurses.Count > 0)
            {
                var curseTarget = inCurses[0].TargetCell;
                ClientRealmState.CameraInstructor.AddInstructions(new[]
                {
                    new CameraInstruction { Type = CameraInstructionType.Pan, Cell = GridCell, Time = 0.5f },
                    new CameraInstruction { Type = CameraInstructionType.Wait, Time = 2.0f },
                    new CameraInstruction { Type = CameraInstructionType.Pan, Cell = curseTarget, Time = 0.5f },
                });
                // Both casts assume the cells are ClientGridCell instances; any other cell type
                // makes the cast throw.
                SoundEngine.TriggerOneShotSound("realm_ambience_oneshot_castle_curse", ((ClientGridCell)curseTarget).Position);            
            }
            SoundEngine.TriggerOneShotSound("realm_ambience_oneshot_tomb_negative", ((ClientGridCell)GridCell).Position);            
        }
        else if (!GridCell.IsCursing && cursingEffect != null)
        {
            Object.Destroy(cursingEffect.gameObject);
        }
    }
}
}
