// Stand-in for Tekla Structures' components (Tekla.Structures.Model): a connection keeps its name, number, code,
// class, primary, secondaries and attributes. Tekla would run the plug-in on Insert and Modify; this stand-in does not.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    public abstract class BaseComponent : ModelObject
    {
        public string Name = string.Empty;
        public int Number;
        internal Dictionary<string, object> Attributes = new Dictionary<string, object>();

        internal override void Map(Func<Point, Point> f) { Attributes = new Dictionary<string, object>(Attributes); }

        // Attribute files are the host's; the component keeps the attributes it has.
        public bool LoadAttributesFromFile(string fileName) => true;

        public void SetAttribute(string name, string value) { Attributes[name] = value; }
        public void SetAttribute(string name, double value) { Attributes[name] = value; }
        public void SetAttribute(string name, int value) { Attributes[name] = value; }

        public bool GetAttribute(string name, ref string value) => Get(Attributes, name, ref value);
        public bool GetAttribute(string name, ref double value) => Get(Attributes, name, ref value);
        public bool GetAttribute(string name, ref int value) => Get(Attributes, name, ref value);
    }

    public class Connection : BaseComponent
    {
        public string Code = string.Empty;
        public int Class;
        public Vector UpVector = new Vector();
        public PositionTypeEnum PositionType;
        public AutoDirectionTypeEnum AutoDirectionType;
        internal int PrimaryId;
        internal List<int> SecondaryIds = new List<int>();

        internal override ModelObjectEnum Kind => ModelObjectEnum.CONNECTION;

        internal override void Map(Func<Point, Point> f)
        {
            base.Map(f);
            UpVector = MapVector(f, UpVector);
            SecondaryIds = new List<int>(SecondaryIds);
        }

        public bool SetPrimaryObject(ModelObject primary)
        {
            PrimaryId = primary.Identifier.ID;
            return true;
        }

        public bool SetSecondaryObjects(ArrayList secondaries)
        {
            SecondaryIds = secondaries.Cast<ModelObject>().Select(o => o.Identifier.ID).ToList();
            return true;
        }

        public ModelObject GetPrimaryObject() => Store.Get(new Identifier(PrimaryId));

        public ArrayList GetSecondaryObjects() => new ArrayList(SecondaryIds.Select(id => Store.Get(new Identifier(id))).ToList());
    }
}
