// Stand-in for the Facebook SDK for Unity's IGraphResult: the answer to a Graph API request.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IGraphResult : IResult
    {
        IDictionary<string, object> ResultDictionary { get; }

        Texture2D Texture { get; }
    }
}
