/*
 * String-to-string dictionary type with no members of its own.
 */
using System.Collections.Generic;

namespace LanvoNor.Model
{
    internal class ResourceTable:Dictionary<string,string>
    {        
    }
}
