// Stand-in for the Spine runtime (namespace Spine): the types that src/Spine's interfaces name.
// Nothing is loaded or drawn here, so they carry no members.
namespace Spine
{
    public class Skeleton
    {
    }

    public class Skin
    {
    }

    public class Slot
    {
    }

    public class Event
    {
    }

    public class AtlasPage
    {
    }

    public class ExposedList<T>
    {
    }

    public class RegionAttachment
    {
    }

    public class MeshAttachment
    {
    }

    public class BoundingBoxAttachment
    {
    }

    public class PathAttachment
    {
    }
}
