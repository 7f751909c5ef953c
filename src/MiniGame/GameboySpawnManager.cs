/*
 * Spawns waves of spikes plus a score trigger at random intervals, slides each one left, then
 * despawns it. A coroutine waits, picks how many spikes the wave has, and SpawnWave places them in
 * distinct lanes. Every spawned Transform is tracked in _spawnedObjects until its tween ends and
 * DespawnSpike removes it. StopSpawning halts the coroutine and freezes the tracked objects, which
 * stay on screen until Reset despawns them all and clears the list.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MiniGame
{
    public class GameboySpawnManager : MonoBehaviour
    {
        /// <summary>
        /// Cached in Awake. Spawned objects are parented here, so their positions are local to this
        /// object.
        /// </summary>
        [HideInInspector] public Transform transform;

        public Transform topAndBottomSpike;
        public Transform middleSpike;
        public Transform scoreTrigger;

        public Vector3 bottomSpawnLocation;
        public Vector3 topSpawnLocation;
        public Vector3 scoreTriggerSpawnLocation;
        /// <summary>
        /// Only x and y are written when a middle spike spawns, so z stays at its default of 0.
        /// </summary>
        private Vector3 _middleSpawnLocation;

        private Vector3 _topSpikeRotation = new Vector3(0f, 0f, 180f);

        /// <summary>
        /// Holds every spike and trigger currently out; the tween callback or Reset takes them off.
        /// </summary>
        private List<Transform> _spawnedObjects = new List<Transform>();

        public float minTimeBetweenSpawns = 0.25f;
        public float maxTimeBetweenSpawns = 1f;

        private float _minMiddleHeight = 3.24f;
        private float _maxMiddleHeight = 6.51f;

        /// <summary>
        /// Each object moves 13.5 units left in 1.5 s, a steady 9 units per second.
        /// </summary>
        private float _travelDistance = -13.5f;
        private float _travelTime = 1.5f;

        public enum SpawnLocation
        {
            Top,
            Bottom,
            Middle,
        }

        private void Awake()
        {
            transform = GetComponent<Transform>();
        }

        public void StartSpawning()
        {
            // Each call starts another loop; StopSpawning ends all of them.
            StartCoroutine(SpawnRoutine());
        }

        IEnumerator SpawnRoutine()
        {
            while (true)
            {
                // Float Random.Range can return either end, so with the default fields the gaps
                // run from 0.25 s to 1 s.
                yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeBetweenSpawns, maxTimeBetweenSpawns));

                float rand = UnityEngine.Random.value;
                int spawnCount = 0;

                // The chances are 15% for three spikes, 55% for two and 30% for one.
                if (rand < 0.15f)
                {
                    spawnCount = 3;
                }
                else if (rand >= 0.15 && rand < 0.7f)
                {
                    spawnCount = 2;
                }
                else
                {
                    spawnCount = 1;
                }

                SpawnWave(spawnCount);
            }
        }

        /// <summary>
        /// Each spike picks a random lane and, if that lane is taken, falls through the other two
        /// in a fixed order. With at most three spikes, every spike lands in its own lane.
        /// </summary>
        void SpawnWave(int count)
        {
            //track used lanes so no lane gets two spikes in one wave
            bool topTaken = false;
            bool middleTaken = false;
            bool bottomTaken = false;

            for (int i = 0; i < count; i++)
            {
                // Integer Random.Range excludes the maximum, giving 0, 1 or 2, which map to Top,
                // Bottom and Middle in enum order.
                SpawnLocation lane = (SpawnLocation)UnityEngine.Random.Range(0, 3);
                switch (lane)
                {
                    case SpawnLocation.Top:
                        if (!topTaken)
                        {
                            SpawnSpike(SpawnLocation.Top);
                            topTaken = true;
                        }
                        else if (!middleTaken)
                        {
                            SpawnSpike(SpawnLocation.Middle);
                            middleTaken = true;
                        }
                        else if (!bottomTaken)
                        {
                            SpawnSpike(SpawnLocation.Bottom);
                            bottomTaken = true;
                        }
                        break;
                    case SpawnLocation.Middle:
                        if (!middleTaken)
                        {
                            SpawnSpike(SpawnLocation.Middle);
                            middleTaken = true;
                        }
                        else if (!bottomTaken)
                        {
                            SpawnSpike(SpawnLocation.Bottom);
                            bottomTaken = true;
                        }
                        else if (!topTaken)
                        {
                            SpawnSpike(SpawnLocation.Top);
                            topTaken = true;
                        }
                        break;
                    case SpawnLocation.Bottom:
                        if (!bottomTaken)
                        {
                            SpawnSpike(SpawnLocation.Bottom);
                            bottomTaken = true;
                        }
                        else if (!topTaken)
                        {
                            SpawnSpike(SpawnLocation.Top);
                            topTaken = true;
                        }
                        else if (!middleTaken)
                        {
                            SpawnSpike(SpawnLocation.Middle);
                            middleTaken = true;
                        }
                        break;
                }
            }

            // One score trigger per wave, moving at the same speed as the spikes, so getting past
            // the wave scores a point.
            Transform trigger = PoolBoss.SpawnInPool(scoreTrigger, Vector3.zero, Quaternion.identity);
            trigger.SetParent(transform);
            trigger.localPosition = scoreTriggerSpawnLocation;
            trigger.localEulerAngles = Vector3.zero;

            // The target is computed from the start x; for example, a start of 6 ends at -7.5.
            trigger.DOLocalMoveX(trigger.localPosition.x + _travelDistance, _travelTime).SetEase(Ease.Linear).OnComplete(() =>
            {
                DespawnSpike(trigger);
            });

            _spawnedObjects.Add(trigger);

        }

        void SpawnSpike(SpawnLocation location)
        {
            Transform spike;
            switch (location)
            {
                case SpawnLocation.Bottom:
                    spike = PoolBoss.SpawnInPool(topAndBottomSpike, Vector3.zero, Quaternion.identity);
                    spike.SetParent(transform);
                    spike.localPosition = bottomSpawnLocation;
                    spike.localEulerAngles = Vector3.zero;
                    break;
                case SpawnLocation.Top:
                    spike = PoolBoss.SpawnInPool(topAndBottomSpike, Vector3.zero, Quaternion.identity);
                    spike.SetParent(transform);
                    spike.localPosition = topSpawnLocation;
                    // Top spikes reuse the bottom prefab turned half a turn about z.
                    spike.localEulerAngles = _topSpikeRotation;
                    break;
                default:
                case SpawnLocation.Middle:
                    // Uses the bottom spike's x so middle spikes line up with the wave. The height
                    // is random between 3.24 and 6.51.
                    _middleSpawnLocation.x = bottomSpawnLocation.x;
                    _middleSpawnLocation.y = UnityEngine.Random.Range(_minMiddleHeight, _maxMiddleHeight);
                    spike = PoolBoss.SpawnInPool(middleSpike, Vector3.zero, Quaternion.identity);
                    spike.SetParent(transform);
                    spike.localPosition = _middleSpawnLocation;
                    break;
            }

            spike.DOLocalMoveX(spike.localPosition.x + _travelDistance, _travelTime).SetEase(Ease.Linear).OnComplete(() =>
            {
                DespawnSpike(spike);
            });

            _spawnedObjects.Add(spike);
        }

        private void DespawnSpike(Transform t)
        {
            _spawnedObjects.Remove(t);
            // Removed from tracking before despawning, so Reset never returns the same object
            // twice.
            PoolBoss.Despawn(t);
        }

        public void StopSpawning()
        {
            // Kills the tweens without completing them, so their callbacks do not run and the
            // objects stay listed for Reset.
            StopAllCoroutines();
            
            for (int i = 0; i < _spawnedObjects.Count; i++)
            {
                _spawnedObjects[i].DOKill();
            }
        }

        public void Reset()
        {
            for (int i = 0; i < _spawnedObjects.Count; i++)
            {
                _spawnedObjects[i].DOKill();
                // Despawned directly rather than through DespawnSpike, since removing entries
                // during the loop would skip some. The list is cleared afterwards.
                PoolBoss.Despawn(_spawnedObjects[i]);
            }
            _spawnedObjects.Clear();
        }

    }
}
