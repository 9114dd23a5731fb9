/*
 * Empty class that declares no fields and has no protobuf attributes.
 */
using ProtoBuf;

public class NoPBRequest
{

}
