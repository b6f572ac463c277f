using System;
using System.Collections.Generic;

namespace Core
{
    /// <summary>
    /// A named basket of orderable nodes (see Bucket), sent to the server with every request.
    /// </summary>
    public interface IBucket
    {
        string ID { get; set; }
        string Name { get; set; }
        List<INode> Items { get; set; }

        string ToXml();
        void AddItem(INode item);
        void removeItem(string ID);
        float TotalValue();
        int Count();
    }
}
