/*
 * Builds extruded Unity meshes from a flat mesh. getExternalEdges finds the outline as the edges
 * used by only one triangle. Every vertex is then copied and shifted by a direction vector, and
 * each outline edge becomes a quad joining a vertex pair to its shifted pair.
 * ExtrudeMeshWithKnockout returns only these walls, with UVs. AddSidesAndExtrudeMesh also keeps
 * the original faces and adds a flap past the leftmost and rightmost vertices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Bravelio.Utils
{
	public class MeshUtils
	{
		public MeshUtils ()
		{
		}
		
		public static Mesh ExtrudeMeshWithKnockout(Mesh inMesh, Vector3 inDirection, Rect inTextureCoords)
		{
			float width = inMesh.bounds.size.x;
			int verticesLength = inMesh.vertices.Length;
			
			// Index i holds the source vertex and i + verticesLength holds its shifted copy; the
			// wall triangles rely on this offset.
			Vector3[] vertices = new Vector3[verticesLength * 2];
			Vector2[] uvs = new Vector2[verticesLength * 2];
			List<int> triangles = new List<int>();
			
			for(int i = 0; i < verticesLength; i++)
			{
				vertices[i] 				= inMesh.vertices[i];
				vertices[i + verticesLength]= inMesh.vertices[i] + inDirection;
				
				// U is x divided by 1280 with the whole part dropped, so the texture repeats along
				// x; for example, x = 1600 gives 1.25 and then u = 0.25.
				float u0 = vertices[i].x / 1280f;
				float u1 = vertices[i + verticesLength].x / 1280f;
				
				u0 -= Mathf.Floor(u0);
				u1 -= Mathf.Floor(u1);

				// Source vertices get v = 1 - yMax + 0.2 * height and shifted ones get v = 1 -
				// yMin; with yMin 0.5 and height 0.5 these are 0.1 and 0.5.
				uvs[i] 				    = new Vector2(u0,  1f - inTextureCoords.yMax + inTextureCoords.height * 0.2f);
				uvs[i + verticesLength] = new Vector2(u1, 1f - inTextureCoords.yMin);
			}
			
			List<int[]> edges = getExternalEdges(inMesh);
			
			for(int i = 0; i < edges.Count; i++)
			{
				int side1 = edges[i][0];
				int side1across = edges[i][0] + verticesLength;
				int side2across = edges[i][1] + verticesLength;
				int side2 = edges[i][1];
				
				// The triangles (a, a', b') and (a, b', b) cover the quad between outline edge a-b
				// and its shifted copy a'-b'.
				triangles.Add(side1);
				triangles.Add(side1across);
				triangles.Add(side2across);
				triangles.Add(side1);
				triangles.Add(side2across);
				triangles.Add(side2);
			}
			
			Mesh mesh = new Mesh{
				vertices = vertices,
				uv = uvs,
				triangles = triangles.ToArray()
			};
			
			return mesh;
		}
		
		public static Mesh AddSidesAndExtrudeMesh(Mesh inMesh, int inSideWidth, Vector3 inDirection)
		{
			Vector3[] sideVertices = new Vector3[2];
			
			int verticesLength = inMesh.vertices.Length;
			
			Vector3[] vertices = new Vector3[(verticesLength + sideVertices.Length) * 2];
						
			List<int> triangles = new List<int>();
			
			for(int i = 0; i < inMesh.triangles.Length; i +=3)
			{
				triangles.Add(inMesh.triangles[i]);
				triangles.Add(inMesh.triangles[i + 1]);
				triangles.Add(inMesh.triangles[i + 2]);
			}

			List<int[]> edges = getExternalEdges(inMesh);

			{
				int left = 0;
				int right = 0;
				
				Vector3 l = inMesh.vertices[0];
				Vector3 r = inMesh.vertices[0];
				
				for(int i = 0; i < verticesLength; i++)
				{
					Vector3 v = inMesh.vertices[i];
					
					// Tracks the leftmost and rightmost vertices; when x values lie within 0.1 of
					// each other, the higher y wins.
					if(v.x < l.x || (Math.Abs(v.x - l.x) < 0.1f && v.y > l.y))
					{
						l = v;
						left = i;
					}

					if(v.x > r.x || (Math.Abs(v.x - r.x) < 0.1f && v.y > r.y))
					{
						r = v;
						right = i;
					}

					vertices[i] 				= inMesh.vertices[i];
					vertices[i + verticesLength]= inMesh.vertices[i] + inDirection;
				}

				int leftEdge = -1;
				int rightEdge = -1;
				
				for(int i = 0; i < edges.Count; i++)
				{
					int[] edge = edges[i];
					
					// Picks an outline edge touching the leftmost vertex, and a later match
					// replaces the stored one when an x comparison of their ends favours it; the
					// right side mirrors this. Both edges must be found for the side points below.
					if((edge[0] == left && (leftEdge == -1 || vertices[edges[leftEdge][0]].x < vertices[edge[1]].x)) || (edge[1] == left && (leftEdge == -1 || vertices[edges[leftEdge][1]].x < vertices[edge[0]].x)))
					{
						leftEdge = i;
					}
					
					if((edge[0] == right && (rightEdge == -1 ||  vertices[edges[rightEdge][0]].x > vertices[edge[1]].x)) || (edge[1] == right && (rightEdge == -1 || vertices[edges[rightEdge][1]].x > vertices[edge[0]].x)))
					{
						rightEdge = i;
					}
				}
			
				Vector3 leftEdgeVec = inMesh.vertices[edges[leftEdge][0]] - inMesh.vertices[edges[leftEdge][1]];
				Vector3 rightEdgeVec = inMesh.vertices[edges[rightEdge][0]] - inMesh.vertices[edges[rightEdge][1]];
				
				int xl = -inSideWidth;
				int xr = inSideWidth;
				// Each side point lies inSideWidth further out along the slope of its edge; with
				// width 10 and a left edge vector of (2, 1) the offset is (-10, -5).
				sideVertices[0] = l + new Vector3(xl, leftEdgeVec.y * xl / leftEdgeVec.x);
				sideVertices[1] = r + new Vector3(xr, rightEdgeVec.y * xr / rightEdgeVec.x);
				
				for(int i = 0; i < edges.Count; i++)
				{
					int side1 = edges[i][0];
					int side1across = edges[i][0] + verticesLength;
					int side2across = edges[i][1] + verticesLength;
					int side2 = edges[i][1];
					
					triangles.Add(side1);
					triangles.Add(side1across);
					triangles.Add(side2across);
					triangles.Add(side1);
					triangles.Add(side2across);
					triangles.Add(side2);
				}
				
				int sideVisibleLeftIndex = verticesLength * 2;
				int sideVisibleLeftAcrossIndex = sideVisibleLeftIndex + 1;
				int sideVisibleRightAcrossIndex = sideVisibleLeftAcrossIndex + 1;
				int sideVisibleRightIndex = sideVisibleRightAcrossIndex + 1;
			
				// Going by the values assigned, slot 2n holds the left side point, 2n+1 the right
				// one, and 2n+2 and 2n+3 their shifted copies.
				vertices[sideVisibleLeftIndex] = sideVertices[0];
				vertices[sideVisibleLeftAcrossIndex] = sideVertices[1];
				vertices[sideVisibleRightAcrossIndex] = sideVertices[0] + inDirection;
				vertices[sideVisibleRightIndex] = sideVertices[1] + inDirection;
				
				// Two quads join the left side point to the leftmost vertex and the right side
				// point to the rightmost vertex, each together with their shifted copies.
				triangles.Add(sideVisibleLeftIndex);
				triangles.Add(sideVisibleRightAcrossIndex);
				triangles.Add(left + verticesLength);
				triangles.Add(sideVisibleLeftIndex);
				triangles.Add(left + verticesLength);
				triangles.Add(left);
				triangles.Add(right);
				triangles.Add(right + verticesLength);
				triangles.Add(sideVisibleRightIndex);
				triangles.Add(right);
				triangles.Add(sideVisibleRightIndex);
				triangles.Add(sideVisibleLeftAcrossIndex);
			}
			
			Mesh mesh = new Mesh{
				vertices = vertices,
				triangles = triangles.ToArray()
			};
			
			return mesh;
		}
		
		
		
		private static List<int[]> getExternalEdges(Mesh inMesh)
		{
			List<int[]> edges = new List<int[]>();

			for(int i = 0; i < inMesh.triangles.Length; i += 3)
			{
				int p0 = inMesh.triangles[i];
				int p1 = inMesh.triangles[i + 1];
				int p2 = inMesh.triangles[i + 2];
				
				edges.Add(new int[]{p0, p1});
				edges.Add(new int[]{p1, p2});
				edges.Add(new int[]{p2, p0});
			}
			
			for(int i = 0; i < edges.Count; i++)
			{
				int[] p = edges[i];
				bool remove = false;
				
				for(int j = i + 1; j < edges.Count; j++)
				{
					int[] q = edges[j];
					
					// An edge found again in either direction is shared by triangles, so every
					// copy is removed and only outline edges remain; j-- and i-- keep the loop
					// indexes valid after each removal.
					if((q[0] == p[0] && q[1] == p[1]) || (q[0] == p[1] && q[1] == p[0]))
					{
						edges.RemoveAt(j--);
						remove = true;
					}	
				}
				
				if(remove)
				{
					edges.RemoveAt(i--);
				}
			}

			return edges;
		}
	}
}
