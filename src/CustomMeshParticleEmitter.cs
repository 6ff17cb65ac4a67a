/*
 * Emits particles from random points on a mesh surface, taken from a MeshFilter or, failing that,
 * a MeshCollider. Start builds a running total of triangle areas. Each Update emits a time-based
 * number of particles and moves each new one to a random point on a triangle. Triangles are picked
 * by a binary search over those totals, so a triangle's chance of being picked matches its share
 * of the surface.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleEmitter))]
public class CustomMeshParticleEmitter : MonoBehaviour
{
	public MeshFilter m_meshLink;
	public MeshCollider m_colliderLink;
	protected Mesh m_mesh;
	protected float m_totalArea;
	protected float[] m_cumulativeArea;
	protected ParticleEmitter m_emitter;
	/// <summary>
	/// Fractional particle count carried between frames, so low rates still emit over time.
	/// </summary>
	protected float m_particlesToEmit;
	
	public bool m_emit = true;

	void Start()
	{
		m_emitter = GetComponent<ParticleEmitter>();
		
		if( m_meshLink != null )
			m_mesh = m_meshLink.mesh;
		else if( m_colliderLink != null )
			m_mesh = m_colliderLink.sharedMesh;
		
		if( m_mesh == null )
		{
			Debug.LogWarning( "Null mesh!", gameObject );	
			return;
		}
		
		// One entry per triangle, holding the area of that triangle plus every triangle before it.
		m_cumulativeArea = new float[ m_mesh.triangles.Length / 3 ];
		
		// Calculate total area.
		for( int i = 0; i < m_mesh.triangles.Length; i += 3 )
		{
			Vector3 v1 = m_mesh.vertices[ m_mesh.triangles[ i ] ];
			Vector3 v2 = m_mesh.vertices[ m_mesh.triangles[ i + 1 ] ];
			Vector3 v3 = m_mesh.vertices[ m_mesh.triangles[ i + 2 ] ];
			
			float triArea = Mathfx.TriangleArea( v1, v2, v3 ); // doesn't care about winding order.
			m_totalArea += triArea;
			m_cumulativeArea[ i / 3 ] = m_totalArea;
		}
	}
	
	void Update()
	{
		if( !m_emit || m_mesh == null )
			return;
			
		// Example: at 10 particles per second and a deltaTime of 0.15, 1.5 is added; one particle
		// is emitted and 0.5 carries over to the next frame.
		m_particlesToEmit += Time.deltaTime * Random.Range( m_emitter.minEmission, m_emitter.maxEmission );
		int numToEmit = Mathf.FloorToInt( m_particlesToEmit );
		m_particlesToEmit -= numToEmit; // rollover fractional.
		
		m_emitter.Emit( numToEmit );
		
		Particle[] particles = m_emitter.particles;
		// The loop treats the last numToEmit entries of the particle array as the ones just
		// emitted.
		for( int i = particles.Length - numToEmit; i < particles.Length; i++ )
		{
			int triangleIndex = RandomTriangleIndex();
			particles[ i ].position = Randomx.PointInTriangle
			( 
				m_mesh.vertices[ m_mesh.triangles[ triangleIndex * 3 ] ], 
				m_mesh.vertices[ m_mesh.triangles[ triangleIndex * 3 + 1 ] ], 
				m_mesh.vertices[ m_mesh.triangles[ triangleIndex * 3 + 2 ] ]
			);
			// Points are sampled in mesh-local space and moved into world space here.
			particles[ i ].position = transform.TransformPoint( particles[ i ].position );
		}
		m_emitter.particles = particles;
	}
		
	/// <summary>
	/// Example: triangle areas 2, 3 and 5 give cumulative [2, 5, 10] and a total of 10. For rand =
	/// 4, midPoint starts at 1; cumulative[1] = 5 is at least 4 and cumulative[0] = 2 is below it,
	/// so triangle 1 is returned. Any rand in (2, 5] maps there, which is 3/10 of the range.
	/// </summary>
	int RandomTriangleIndex()
	{
		// Binary searches for the ceiling above a random float position in m_cumulativeArea.
		float rand = Random.Range( 0f, m_totalArea );
		int lowerBound = 0;
		int upperBound = m_cumulativeArea.Length;
		int midPoint = ( ( upperBound - lowerBound ) / 2 ) + lowerBound;
		while( true )
		{
			float midPointArea = m_cumulativeArea[ midPoint ];
			if( midPointArea >= rand )
			{
				if( midPoint == 0 || m_cumulativeArea[ midPoint -1 ] < rand )
				{
					return midPoint;
				}
				else
				{
					upperBound = midPoint;
					midPoint = ( ( upperBound - lowerBound ) / 2 ) + lowerBound;
					continue;
				}
			}
			else
			{
				lowerBound = midPoint;
				midPoint = ( ( upperBound - lowerBound ) / 2 ) + lowerBound;
				continue;
			}
		}
	}
}
