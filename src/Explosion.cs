/*
 * Applies the effects of a networked explosion object. On the owning client it damages nearby
 * players according to distance, may damage the local player for hitting a prop, and runs an alive
 * check if anyone was killed. On every client it spawns particles, plays the sound and shakes the
 * camera according to the distance to the camera's target. The object destroys itself three
 * seconds after Start.
 */
using UnityEngine;

using Photon;

using System.Collections.Generic;

public class Explosion : Photon.MonoBehaviour
{
    private void Start()
    {
        // Destroy is invoked by name, so the private method below must keep that exact name.
        Invoke("Destroy", 3.0f);

        bool wasKilled = false;

        // Only the client that owns this explosion's view applies damage, so each hit is counted
        // once across the network.
        if (photonView.isMine)
        {
            //Take player damage
            Collider[] players = Physics.OverlapSphere(transform.position, DefaultSettings.PlayerExplosionDamageMaxDist);

            List<int> damagedOwnerIDs = new List<int>();
            for (int i = 0; i < players.Length; i++)
            {
                Player p = players[i].GetComponent<Player>();
                PlayerTarget pt = players[i].GetComponent<PlayerTarget>();
                Prop prop = players[i].GetComponent<Prop>();
                if (pt != null)
                {
                    // A PlayerTarget collider resolves to its player by owner ID and replaces any
                    // Player found on the same collider.
                    p = GameHandler.Instance.GetPlayerByOwnerID(pt.GetPlayerID());
                }
                // The list of owner IDs stops a player reached through several colliders from
                // taking damage twice.
                if (p != null && !damagedOwnerIDs.Contains(p.GetOwnerID()))
                {
                    damagedOwnerIDs.Add(p.GetOwnerID());

                    float damage = 0.0f;
                    float distance = Vector3.Distance(transform.position, p.transform.position);
                    if (distance < DefaultSettings.PlayerExplosionDamageCloseDist)
                    {
                        damage = DefaultSettings.PlayerExplosionDamageClose;
                    }
                    else
                    {
                        // The damage falls off linearly from the close distance to the max
                        // distance. For example, with a close distance of 2 and a max of 10, a
                        // player at 6 gets 1 - 4/8 = 0.5 and a player at 9.5 gets 0.0625, which is
                        // raised to 0.25. Either value is then multiplied by the far damage.
                        damage = 1.0f - (distance - DefaultSettings.PlayerExplosionDamageCloseDist) / (DefaultSettings.PlayerExplosionDamageMaxDist - DefaultSettings.PlayerExplosionDamageCloseDist);
                        damage = Mathf.Clamp(damage, 0.25f, 1.0f);
                        damage *= DefaultSettings.PlayerExplosionDamageFar;
                    }

                    // The damage is credited to the local player's GUID, and a true result counts
                    // as a kill.
                    if (p.TakeDamage(damage, Player.MyPlayer.ActorData.GUID))
                    {
                        wasKilled = true;
                    }
                }
                //Damage self
                if (prop != null && DefaultSettings.PlayerHunterTakeDamageShootingOnNonProp)
                {
                    // When the setting is on, this runs once for every collider in range that
                    // carries a Prop.
                    if (Player.MyPlayer.TakeDamage(DefaultSettings.PlayerExplosionSelfDamage, Player.MyPlayer.ActorData.GUID))
                    {
                        wasKilled = true;
                    }
                }
            }

            if (wasKilled)
            {
                GameHandler.Instance.CheckAlivePlayers();
            }
        }
        

        ParticleHandler.Instance.SpawnExplosion(transform.position);

        SoundHandler.Instance.PlayExplosion(GetComponent<AudioSource>());

        Transform targetTransform = Camera.main.GetComponent<PlayerCamera>().GetTarget();
        if (targetTransform != null)
        {
            // This uses double the damage distances. For example, with a close distance of 2 and a
            // max of 10, a target 12 away shakes at 1 - 8/16 = 0.5. Targets beyond 20 get no
            // shake, and targets nearer than 4 get a value above 1, which is passed on unclamped.
            float shakeAmount = 1.0f - (Vector3.Distance(transform.position, targetTransform.position) - DefaultSettings.PlayerExplosionDamageCloseDist * 2.0f) / (DefaultSettings.PlayerExplosionDamageMaxDist * 2.0f - DefaultSettings.PlayerExplosionDamageCloseDist * 2.0f);
            if (shakeAmount > 0.0f)
            {
                Camera.main.GetComponent<PlayerCamera>().CameraShake(shakeAmount);
            }
        }
    }

    private void Destroy()
    {
        Object.Destroy(gameObject);
    }
}
