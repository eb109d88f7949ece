/*
 * Builds and scrolls a strip of quads around a wheel of radius wheelRadius, one quad for each
 * 360/totalSegments-degree segment, with only visibleSegments of them in the mesh. Advance adds to
 * pitch, and each time a full segment passes, every quad takes its successor's texture v and right
 * edge while TrackGenerator decides the last one. A gap is a quad collapsed to zero width. Update
 * rotates the object by pitch, which is also published to Item.GlobalPitch. OnHole and
 * HasEnoughSpaceToLand read the right edge x of the leading quads.
 */
using UnityEngine;

[RequireComponent (typeof(MeshRenderer))]
[RequireComponent (typeof(MeshFilter))]
public class Track : MonoBehaviour {
	
	public float width = 14.119f;
	public float wheelRadius = 590.0f;

	private Mesh mesh;
	private Transform trans;
	private Vector3[] positions;
	private Vector2[] texcoords;
	private int[] indices;
	private float pitch;
	private TrackGenerator generator;
	private float segmentArc;
	private int nextSegmentIndex;
	
	public int Score;
	public int totalSegments = 440;
	public int visibleSegments = 50;
	
	

	void Awake()
	{
		generator = GetComponent<TrackGenerator>();
		// With 440 segments each one spans 0.818 degrees, the same step that Item's segmentArc
		// uses.
		segmentArc = 360.0f / totalSegments;

		int size = visibleSegments * 4;
		positions = new Vector3[size];
		texcoords = new Vector2[size];
		
		if (this.GetComponent<MeshFilter>().sharedMesh == null)
		{
			GetComponent<MeshFilter>().sharedMesh = new Mesh();
		}

		StartGame();
	}

	public void StartGame()
	{
		
		trans = transform;
		mesh = GetComponent<MeshFilter>().sharedMesh;
		// Texture rows repeat every 16 segments. This index is the row for the next segment to be
		// appended; with 50 visible, 50 % 16 = 2.
		nextSegmentIndex = visibleSegments % 16;
		Score = 0;

		// Setup vertex data
		for (int i = 0; i < positions.Length; i += 4)
		{
			// Segment seg spans seg/totalSegments to (seg+1)/totalSegments of a turn. Vertices are
			// (across, -R cos a, R sin a), so segment 0 starts straight below the centre and later
			// segments climb toward +z.
			int seg = i / 4;
			float a1 = 2*Mathf.PI * ((float)seg / totalSegments);
			float a2 = 2*Mathf.PI * ((float)(seg+1) / totalSegments);
			float w1 = -width;
			float w2 = width;
			float x1 = -wheelRadius*Mathf.Cos(a1);
			float x2 = -wheelRadius*Mathf.Cos(a2);
			float y1 = wheelRadius*Mathf.Sin(a1);
			float y2 = wheelRadius*Mathf.Sin(a2);
			float v1 = seg / 16.0f;
			float v2 = (seg+1) / 16.0f;
			
			positions[i] 	 = new Vector3(w1,x1,y1);
			positions[i+1] 	 = new Vector3(w2,x1,y1);
			positions[i+2] 	 = new Vector3(w2,x2,y2);
			positions[i+3] 	 = new Vector3(w1,x2,y2);
			texcoords[i]   = new Vector2(0.0f, v1);
			texcoords[i+1] = new Vector2(1.0f, v1);
			texcoords[i+2] = new Vector2(1.0f, v2);
			texcoords[i+3] = new Vector2(0.0f, v2);
		}
		
		// Build triangle indices
		int vertIndex = 0;
		indices = new int[visibleSegments*6];
		// Each quad becomes two triangles, (0,2,1) and (0,3,2), and this winding sets which side
		// faces out.
		for (int i = 0; i < indices.Length; i += 6)
		{
			indices[i+0] = vertIndex+0;
			indices[i+1] = vertIndex+2;
			indices[i+2] = vertIndex+1;
			indices[i+3] = vertIndex+0;
			indices[i+4] = vertIndex+3;
			indices[i+5] = vertIndex+2;
			vertIndex += 4;
		}
		
		// Clearing first drops the old triangles, so the new vertex array does not clash with
		// indices from an earlier build.
		mesh.Clear();
		mesh.vertices = positions;
		mesh.uv = texcoords;
		mesh.triangles = indices;
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
		
		

	}

	public void Reset()
	{
		// Reruns Awake, which reallocates the arrays and rebuilds the mesh; pitch keeps its value.
		Awake();
	}
	
	public void Advance(float amount)
	{
		bool modified = false;
		pitch += amount;
		// One call can pass several segments. For example, pitch 0.5 plus 1.2 gives 1.7, which
		// shifts twice and leaves about 0.064.
		while (pitch > segmentArc)
		{
			pitch -= segmentArc;
			// Shift texcoords and vert.x.
			int curr = 0;
			int next = 4;
			for (int i = 0; i < visibleSegments-1; i++)
			{
				texcoords[curr].y = texcoords[next].y;
				texcoords[curr+1].y = texcoords[next+1].y;
				texcoords[curr+2].y = texcoords[next+2].y;
				texcoords[curr+3].y = texcoords[next+3].y;
				positions[curr+1].x = positions[next+1].x;
				positions[curr+2].x = positions[next+2].x;
				curr += 4;
				next += 4;
			}

			// Calculate last new d and v values.
			int newIndex = (visibleSegments-1)*4;	
			float v1 = nextSegmentIndex / 16.0f;
			float v2 = (nextSegmentIndex+1) / 16.0f;
			float d = width;
			// Score counts the segments passed. Integer division raises the difficulty by one
			// every 150 segments.
			Score++;
			generator.SetDifficulty(Score / 150);
			
			// When the generator returns false, the right edge moves to -width, giving a
			// zero-width quad that counts as a hole.
			if(!generator.Next())
			{
				d = -width; 
			}

			texcoords[newIndex  ].y = v1;
			texcoords[newIndex+1].y = v1;
			texcoords[newIndex+2].y = v2;
			texcoords[newIndex+3].y = v2;
			positions[newIndex+1].x = d;
			positions[newIndex+2].x = d;
			modified = true;
			nextSegmentIndex = (nextSegmentIndex + 1) % 16;
		}
		// Items add this leftover angle to their own Pitch so they stay in step with the rotated
		// track.
		Item.GlobalPitch = pitch;
		// The mesh is uploaded again only when at least one segment shifted.
		if (modified)
		{
			mesh.uv = texcoords;
			mesh.vertices = positions;
		}

	}
	
	public bool OnHole()
	{
		// Past three quarters of a segment's rotation, a hole needs both segment 1 and segment 2
		// to be gaps; otherwise segment 1 alone decides.
		if (pitch > 0.75f * segmentArc)
		{
			return positions[1*4+1].x <= 0.0f && positions[2*4+1].x <= 0.0f; 
		}
		else
		{
			return positions[1*4+1].x <= 0.0f; 
		}
	}

	public bool HasEnoughSpaceToLand(int size)
	{
		// Checks segments 0 to size-1, and any gap fails: size 8 needs segments 0 to 7 to be
		// solid.
		for (int i=0; i<size; i++)
		{
			if (positions[i * 4 + 1].x <= 0.0f)
			{
				return false;
			}
		}
		return true;
	}
	
	void Update()
	{
		// Applies the leftover pitch from Advance, so the shifted quads appear to move
		// continuously.
		trans.rotation = Quaternion.Euler(new Vector3(pitch,0,0));
	}
}
