/*
 * Spawns a two-second flak burst effect and sends its creation to multiplayer peers.
 * CreateExplosion instantiates the flak prefab under the dynamic folder, positions it, rotates it
 * randomly about z, scales it and queues a JSON create message. The fire animators found in Start
 * are triggered once on the first Update, along with the sound. After that the timer counts down
 * to destruction.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class ExplosionFlak : MonoBehaviour
{
    private float _timeToDestroy = 2.0f;
    public int ExplosionFlakId;
    public Vector3 Position;
    private bool _isExploding;

    private List<AnimatorFire> _fireAnimators = new List<AnimatorFire>();

    void Start()
    {
        _fireAnimators.AddRange(GetComponentsInChildren<AnimatorFire>());
    }

    void Update()
    {
        if (!_isExploding)
        {
            GameGlobal.Sound.PlayFireExplosion(gameObject);
            foreach (var fireAnimator in _fireAnimators)
                fireAnimator.FireTrigger = true;
            // Setting this flag keeps the sound and the triggers from repeating on every later
            // frame.
            _isExploding = true;
        }

        _timeToDestroy -= Time.deltaTime;
        if (_timeToDestroy <= 0f)
            Destroy(gameObject);
    }

    public static ExplosionFlak CreateExplosion(int explosionFlakId, Vector3 position)
    {
        var goExplosion = Instantiate(GameGlobal.PrefabExplosionFlak, GameGlobal.DynamicFolder);
        var explosion = goExplosion.GetComponent<ExplosionFlak>();
        explosion.ExplosionFlakId = explosionFlakId;
        explosion.Position = position;

        goExplosion.transform.position = position;
        goExplosion.transform.Rotate(Vector3.forward, UnityEngine.Random.Range(0f, 360f), Space.Self);
        explosion.UpdateUIScale();

        var data = new Data_ExplosionFlak(explosion);
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ExplosionFlakCreate, 0, JsonUtility.ToJson(data));
        return explosion;
    }

    public void UpdateUIScale()
    {
        transform.localScale = new Vector3(GameGlobal.UnitScale, GameGlobal.UnitScale, GameGlobal.UnitScale);
    }
}
