/*
 * Scatters a pooled set of rigidbody pieces with an explosion, freezes them after two seconds and
 * sinks the group two units before returning it to its pool. InitDeathMesh resets scale, position
 * and the pieces, then calls ObjectOn. ObjectOn enables physics, picks a random direction for each
 * piece and starts DelayProc, which drives the rest of the sequence.
 */
using UnityEngine;
using System.Collections;

public class DeathMesh : CObject
{
    private float _delay;
    private WaitForSeconds _wait;

    Vector3[] _randomDir;
    float _power;

    public POOL_NAME _poolName;
    /// <summary>
    /// Set in the inspector; Awake sizes _randomDir from it, so the array must be filled before
    /// Awake runs.
    /// </summary>
    public Rigidbody[] _rigidBody;

    Vector3 _scale;

    public DeathMesh()
    {
    }

    public override void Awake()
    {
        base.Awake();
        _randomDir = new Vector3[_rigidBody.Length];
        _wait = new WaitForSeconds(2); 
    }

    public override void ObjectOn()
    {
        for (int i = 0; i < _rigidBody.Length; i++)
        {
            _rigidBody[i].isKinematic = false;
        }
        _gameobject.SetActive(true);
        for (int i = 0; i < _randomDir.Length; i++)
        {
            // The y component is always positive, so each explosion centre sits below the piece
            // and pushes it upward and outward.
            _randomDir[i] = new Vector3(Random.Range(-10f, 10f), Random.Range(1f, 10f), Random.Range(-10f, 10f)).normalized;
        }

        StartCoroutine("DelayProc");
    }

    IEnumerator DelayProc()
    {
        for (int i = 0; i < _rigidBody.Length; i++)
        {
            // The force uses radius 200 and an upward modifier of 10; ForceMode.Acceleration
            // ignores each body's mass.
            _rigidBody[i].AddExplosionForce(_power, _transform.position - _randomDir[i], 200, 10, ForceMode.Acceleration);
        }
        yield return _wait;

        float fs = 0;
        // The sink takes _delay seconds; a delay of 0.5 gives a speed of 2, so fs reaches 1 after
        // about half a second.
        float speed = 1 / _delay;
        Vector3 start = _transform.position;
        Vector3 endPos = start;
        endPos.y -= 2;

        for (int i = 0; i < _rigidBody.Length; i++)
        {
            // Pieces become kinematic before the sink, so they move rigidly with the root instead
            // of falling under physics.
            _rigidBody[i].isKinematic = true;
        }
        while (fs < 1f)
        {
            fs += Time.deltaTime * speed;
            // Lerp clamps fs at 1, so an overshoot on the last frame still ends exactly 2 units
            // down.
            _transform.position = Vector3.Lerp(start, endPos, fs);

            yield return null;
        }
        ObjectOff();
    }
    public override void InitDeathMesh(Vector3 position , float power, float delay, float scale = 2)
    {
        _delay = delay;
        _scale.x = _scale.y = _scale.z = scale;
        _power = power;

        _transform.localScale = _scale;
        _transform.position = position;
        for (int i = 0; i < _rigidBody.Length; i++)
        {
            // Pieces scattered in an earlier use are pulled back to the root before physics starts
            // again.
            _rigidBody[i].transform.localPosition = Vector3.zero;
        }
        ObjectOn();
    }

    public override void ObjectOff()
    {
        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(_poolName, this);
    }
}
