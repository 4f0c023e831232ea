/*
 * Plain serializable fields; SaveSlotID matters only when IsUnique is false.
 */
using System;

//物体的ID，IsUnique的保存在系统数据中，否则保存在SaveSlotID的关卡数据中
[Serializable]
public class IDRecorder
{
    public string ID;
    public bool IsUnique;
    public int SaveSlotID;
}
