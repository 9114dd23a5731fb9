/*
 * Serializable shape description that CreateRangeBox turns into a RangeBox2D. type picks the
 * shape, and param holds its numbers in an order that depends on the type. The returned box still
 * needs SetPivot before its tests are used.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace LocalUtils.AdditionalMath
{
    [ProtoContract]
    public class ParamBoxData
    {
        public const int TYPE_NONE = 0;
        public const int TYPE_CIRCLE = 1;
        public const int TYPE_SECTOR = 2;
        public const int TYPE_AABB = 3;
        public const int TYPE_RECT = 4;

        public const int TYPE_SEMICIRCLE = 5;   //180扇形特化
        public const int TYPE_SECTOR90 = 6;     //90扇形特化
 

        [ProtoMember(1, IsRequired = true)]
        public int type;

        [ProtoMember(2, IsRequired = true)]
        public List<float> param;

        public ParamBoxData()
        {
            param = new List<float>();
        }

        public RangeBox2D CreateRangeBox()
        {
            // param order by type: a sector takes angle in degrees, inner radius and outer radius;
            // a circle takes its radius; AABB and rectangle take length, then width. Too few
            // entries throws ArgumentOutOfRangeException from the list indexer.
            switch (type)
            {
                case ParamBoxData.TYPE_SECTOR:
                    {
                        Sector2D box = new Sector2D();
                        box.Init(param[0], param[1], param[2]);
                        return box;
                    }
                case ParamBoxData.TYPE_CIRCLE:
                    {
                        Circle2D box = new Circle2D();
                        box.Init(param[0]);
                        return box;
                    }
                case ParamBoxData.TYPE_AABB:
                    {
                        AABB2D box = new AABB2D();
                        box.Init(param[0], param[1]);
                        return box;
                    }
                case ParamBoxData.TYPE_RECT:
                    {
                        Rectangle2D box = new Rectangle2D();
                        box.Init(param[0], param[1]);
                        return box;
                    }
                case ParamBoxData.TYPE_SEMICIRCLE:
                    {
                        Sector2D box = new Sector2D();
                        // Only the outer radius is read here. The angle is fixed and the inner
                        // radius is 0, so the shape reaches the centre.
                        box.Init(180.0f, 0.0f, param[0]);
                        return box;
                    }
                case ParamBoxData.TYPE_SECTOR90:
                    {
                        Sector2D box = new Sector2D();
                        box.Init(90.0f, 0.0f, param[0]);
                        return box;
                    }
                default:
                    // TYPE_NONE and any unknown type yield null, and no shape is built.
                    return null;
            }
        }
    }

}
