using UnityEngine;

// Generate the configurable spokes of the wheel on construction.
// Defaults are set to match the wheel
// and the track that lies on it.
[RequireComponent(typeof (MeshRenderer))]
[RequireComponent(typeof (MeshFilter))]
public class WheelSpokes : MonoBehaviour
{
	// The data used to define the mesh.
	Vector3[] positions;
	Vector3[] normals;
	Vector2[] texcoords;
	int[] indices;

	// Spoke display angle in degrees
	public float spokeArc           = 15.0f;
	public float wheelWidth         = 15.469001f;
	public int   segmentCount       = 6;		// Number of segments around each spoke
	public int   spokeCount         = 6;		// Total number of spokes, spokeArc degrees apart.
	public float width              = 1.4f;
	public float length             = 589.75f;

	// Generate the mesh for the spokes
	void Awake()
	{
		int spokeSegmentCount = (segmentCount + 1) * 2;
		// With the defaults each spoke has 7 vertex pairs, the last a copy of the first at texture x 2
		// so the closing segment has no seam, giving 84 vertices.
		int n = spokeSegmentCount * spokeCount;
		positions = new Vector3[n];
		normals = new Vector3[n];
		texcoords = new Vector2[n];

		int index = 0;
		// Define a single spoke
		for (int i = 0; i <= segmentCount; ++i) { // For each position around the spoke, the first repeated at the end.
			// Find (x, y, z) = (cos(d), 0, 3 sin(d)) used to define an ellipse around the spoke of a certain radius
			// for each position around the spoke.
			float delta = (float) i / segmentCount;
			float f = 2.0f * Mathf.PI * delta;
			// The texture x runs from 0 to 2 across the ring, so it wraps twice around each spoke.
			delta *= 2.0f;
				
			// We define two vertices for each position to create a strip loop with a certain
			// length in the y, or normal direction.
			// For each of the two spoke vertices, store the position, normal and texture coordinate for the texture alignment.
			normals[index] = new Vector3(Mathf.Cos(f), 0, 3.0f * Mathf.Sin(f));
			normals[index].Normalize();
				
			// The cross section is an ellipse, three times as deep in z as it is wide in x.
			positions[index] = new Vector3(width * Mathf.Cos(f), 0, 3.0f*width*Mathf.Sin(f));

			texcoords[index].x = delta;
			texcoords[index].y = 0;

			// Copy the details of the first vertex for the second vertex of the pair.
			normals[index + 1] = normals[index];
			texcoords[index + 1].x = delta;
			texcoords[index + 1].y = 8;
			positions[index + 1] = positions[index];
			// The second vertex of each pair is at the far end of the spoke, length units down,
			// reaching toward the wheel's centre.
			positions[index + 1].y = -length;

			// Increment the allocation index by two vertices.
			index += 2;
		}

		// Copy the first spoke to generate the spokeCount number of spokes around the wheel
		for (int i = 1; i < spokeCount; ++i)
		{
			// To arrange the spokes,
			// set up a rotation transform for each copy
			Matrix4x4 rotation = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(-spokeArc * i, 0, 0), Vector3.one);

			// Define the loop region where spokes are placed
			index = i * spokeSegmentCount;
			// Rotate all spokes in this indexing zone on the mesh...
			for (int j = 0; j < spokeSegmentCount; ++j)
			{
				// Copies of spoke 0 are turned about x in steps of spokeArc: 15 degrees each with
				// the defaults, covering 75 degrees for 6 spokes.
				positions[index + j] = rotation.MultiplyPoint3x4(positions[j]);
				normals[index + j] = rotation.MultiplyVector(normals[j]);
				texcoords[index + j] = texcoords[j];
			}
		}

		// Wind a triangle loop around each spoke
		// to close it into a tube, giving solidity.
		indices = new int[segmentCount * 2 * 3 * spokeCount];

		int k = 0;
		for (int i = 0; i < spokeCount; ++i){
			int spokeStart = i * spokeSegmentCount;
			for (int j = 0; j < segmentCount; ++j)
			{
				int s = 2 * j;
				// The last segment links to the closing pair, closing the tube.
				int t = 2 * (j + 1);

				indices[k++] = spokeStart+s;
				indices[k++] = spokeStart+t+1;
				indices[k++] = spokeStart+s+1;
				indices[k++] = spokeStart+s;
				indices[k++] = spokeStart+t;
				indices[k++] = spokeStart+t+1;
			}
		}
		
		// Generate a mesh from the data we generated.
		if (GetComponent<MeshFilter>().sharedMesh == null)
			GetComponent<MeshFilter>().sharedMesh = new Mesh();
		Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
		mesh.Clear();
		mesh.vertices = positions;
		mesh.normals = normals;
		mesh.triangles = indices;
		mesh.uv = texcoords;
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
	}
	
	// Rebuild the mesh when things are reset.
	public void Reset() {
		// Unlike TrackBorder, this also resets the rotation.
		Awake ();
		// The spokes should start off unrotated.
		pitch = 0;
	}

	Transform trans;

	// Cache the trans form object at the beginning of the game
	// for improved performance.
	// Ensure the spokes start off with a zero degree rotation.
	void Start() {
		trans = transform;
		pitch = 0;
	}
	
	// Turn the spokes a set amount
	// for every tick of the game to suggest forwards motion.
	public void Advance(float amount) {
		// Kept below one spoke spacing; every spoke looks alike, so the jump back is not visible.
		pitch = (pitch + amount) % spokeArc;
	}
	
	float pitch = 0;
	// Depending on the rotation amount that has been set
	// during every update, rotate the wheel to suggest movement
	// when the hamster is moving forwards.
	void Update()
	{
		trans.rotation = Quaternion.Euler(new Vector3(pitch, 0, 0));
	}
}
