using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class BossOut : MonoBehaviour
{
    public float wanderRadius = 50f; // 랜덤 위치를 선택할 반경
    public float minWaitTime = 2f; // 목적지에 도착한 후 대기할 최소 시간
    public float maxWaitTime = 5f; // 목적지에 도착한 후 대기할 최대 시간
    public float moveSpeed = 2f; // 이동 속도
    public float destinationThreshold = 1f; // 목적지에 도달했다고 판단할 거리 임계값

    private NavMeshAgent agent;
    private Vector3 origin;
    private Animator anim;
    private bool isWaiting;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        // Fixed at spawn, so every wander target stays within wanderRadius of the start point
        // rather than drifting.
        origin = transform.position; // 원점으로 설정
        agent.speed = moveSpeed; // 이동 속도 설정
        anim = GetComponent<Animator>();
        StartCoroutine(WanderLoop());
    }

    IEnumerator WanderLoop()
    {
        while (true)
        {
            // The pathPending check keeps a newly set destination from reading as already reached
            // before its path is computed.
            if (!isWaiting && !agent.pathPending && agent.remainingDistance < destinationThreshold)
            {
                isWaiting = true;
                anim.SetBool("Walk", false);
                // The float overload includes both ends, so the pause lasts from 2 to 5 seconds
                // with the defaults.
                float waitTime = Random.Range(minWaitTime, maxWaitTime);
                yield return new WaitForSeconds(waitTime);

                Vector3 randomPoint = GetRandomPointOnNavMesh(origin, wanderRadius);
                if (agent.isOnNavMesh)
                {
                    agent.SetDestination(randomPoint);
                }
                anim.SetBool("Walk", true);
                isWaiting = false;
            }
            yield return null;
        }
    }

    Vector3 GetRandomPointOnNavMesh(Vector3 center, float radius)
    {
        for (int i = 0; i < 30; i++) // 최대 30회 시도
        {
            Vector3 randomDirection = center + Random.insideUnitSphere * radius;
            // Pinning y makes the search a flat disc of wanderRadius around the centre instead of
            // a sphere.
            randomDirection.y = center.y; // y축 값은 원래의 y 값 유지
            NavMeshHit hit;
            // A try misses when no NavMesh lies within 3 units of the random point.
            if (NavMesh.SamplePosition(randomDirection, out hit, 3f, NavMesh.AllAreas))
            {
                return hit.position;
            }
        }
        // After 30 misses the agent heads back to its start point.
        return center; // 적절한 위치를 찾지 못한 경우 원래 위치 반환
    }
}
