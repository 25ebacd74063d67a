/*
 * Spawns a two-second airplane explosion effect and tells multiplayer peers about it.
 * CreateExplosion instantiates the prefab under the dynamic folder and places it. It then gives
 * the prefab a random spin about the z axis, scales it and queues a create message carrying its
 * JSON data. Start gathers the child fire animators. The first Update plays the sound and triggers
 * each animator, and the countdown then destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class ExplosionAirplane : MonoBehaviour
{
    private float _timeToDestroy = 2.0f;
    public int ExplosionAirplaneId;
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
            // Closing the guard means the sound and the animator triggers fire only on the first
            // frame, not on every one.
            _isExploding = true;
        }

        _timeToDestroy -= Time.deltaTime;
        if (_timeToDestroy <= 0f)
            Destroy(gameObject);
    }

    public static ExplosionAirplane CreateExplosion(int explosionAirplaneId, Vector3 position)
    {
        var goExplosion = Instantiate(GameGlobal.PrefabExplosionAirplane, GameGlobal.DynamicFolder);
        var explosion = goExplosion.GetComponent<ExplosionAirplane>();
        explosion.ExplosionAirplaneId = explosionAirplaneId;
        explosion.Position = position;

        goExplosion.transform.position = position;
        goExplosion.transform.Rotate(Vector3.forward, UnityEngine.Random.Range(0f, 360f), Space.Self);
        explosion.UpdateUIScale();

        var data = new Data_ExplosionAirplane(explosion);
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_ExplosionAirplaneCreate, 0, JsonUtility.ToJson(data));
        return explosion;
    }

    public void UpdateUIScale()
    {
        transform.localScale = new Vector3(GameGlobal.UnitScale, GameGlobal.UnitScale, GameGlobal.UnitScale);
    }
}
