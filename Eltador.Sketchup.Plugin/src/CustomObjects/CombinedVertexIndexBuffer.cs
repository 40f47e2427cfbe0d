/*
 * Expands a shared vertex array into a flat list with one entry per index.
 */
using System;

using GlmSharp;

namespace Eltador.Sketchup.Plugin.CustomObjects;

// Contains combined buffer of Vertices and Indices such that one vertex can be used by multiple faces
public readonly struct CombinedVertexIndexBuffer
{
  public dvec3[] Vertices { get; init; }
  public int[] Indices { get; init; }

  public dvec3[] ToVertexBuffer()
  {
    // Copied to a local because a lambda inside a struct cannot capture this.
    var vertices = Vertices;
    // For example, indices [0,1,2,0,2,3] over four vertices give six vertices, with corners 0 and
    // 2 repeated. No indices give an empty array, and an index out of range throws.
    return Array.ConvertAll(Indices, i => vertices[i]);
  }
}
