/*
 * Serializes and deserializes network payloads by hand for UNet: packed unsigned integer arrays,
 * HurtData hit records and PlayerProperties.ExtraData. Each reader must consume fields in exactly
 * the order and encoding its matching writer produced them, because the stream carries no field
 * names or tags. Arrays are prefixed with a 16-bit count, and a null array is sent as count 0 and
 * read back as an empty array, not null.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

namespace Unity
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class GeneratedNetworkCode
    {
        public static uint[] _ReadArrayUInt32_None(NetworkReader reader)
        {
            // The count is 16 bits wide, so at most 65535 elements can arrive.
            ushort num = reader.ReadUInt16();
            if (num == 0)
            {
                return new uint[0];
            }
            uint[] array = new uint[num];
            for (int i = 0; i < (int)num; i++)
            {
                array[i] = reader.ReadPackedUInt32();
            }
            return array;
        }

        
        public static HurtData _ReadHurtData_None(NetworkReader reader)
        {
            HurtData result = new HurtData();
            // Enums travel as full 32-bit ints while skillNum uses the packed variable-length
            // encoding; this must mirror _WriteHurtData_None field for field.
            result.stateEnum = (StateController.StateEnum)reader.ReadInt32();
            result.type = (HurtData.Type)reader.ReadInt32();
            result.skillNum = (int)reader.ReadPackedUInt32();
            result.damage = reader.ReadSingle();
            result.penetration = reader.ReadSingle();
            return result;
        }

        public static void _WriteArrayUInt32_None(NetworkWriter writer, uint[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            // Callers must keep arrays at or below 65535 elements, since only the low 16 bits of
            // Length fit in the count.
            ushort val = (ushort)value.Length;
            writer.Write(val);
            for (ushort num = 0; num < value.Length; num += 1)
            {
                writer.WritePackedUInt32(value[(int)num]);
            }
        }

        public static void _WriteHurtData_None(NetworkWriter writer, HurtData value)
        {
            writer.Write((int)value.stateEnum);
            writer.Write((int)value.type);
            // A negative skillNum survives the round trip through the uint cast but takes the
            // longest packed form.
            writer.WritePackedUInt32((uint)value.skillNum);
            writer.Write(value.damage);
            writer.Write(value.penetration);
        }

        
        /// <summary>
        /// Produces the same bytes as _WriteArrayUInt32_None, so _ReadArrayUInt32_None reads its
        /// output.
        /// </summary>
        public static void WriteUInt32ArrayFirst(NetworkWriter writer, uint[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            ushort val = (ushort)value.Length;
            writer.Write(val);
            for (ushort num = 0; num < value.Length; num += 1)
            {
                writer.WritePackedUInt32(value[(int)num]);
            }
        }

        public static void WriteUInt32ArraySecond(NetworkWriter writer, uint[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            ushort val = (ushort)value.Length;
            writer.Write(val);
            for (ushort num = 0; num < value.Length; num += 1)
            {
                writer.WritePackedUInt32(value[(int)num]);
            }
        }

        public static void WriteUInt32ArrayThird(NetworkWriter writer, uint[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            ushort val = (ushort)value.Length;
            writer.Write(val);
            for (ushort num = 0; num < value.Length; num += 1)
            {
                writer.WritePackedUInt32(value[(int)num]);
            }
        }

      
        public static PlayerProperties.ExtraData _ReadExtraData_PlayerProperties(NetworkReader reader)
        {
            PlayerProperties.ExtraData result = default(PlayerProperties.ExtraData);
            // Read order must match _WriteExtraData_PlayerProperties: packed uid, two strings,
            // packed team, then maxHP and maxMP as floats.
            result.currHeroUid = (int)reader.ReadPackedUInt32();
            result.heroID = reader.ReadString();
            result.userName = reader.ReadString();
            result.team = (int)reader.ReadPackedUInt32();
            result.maxHP = reader.ReadSingle();
            result.maxMP = reader.ReadSingle();
            return result;
        }

        public static void _WriteExtraData_PlayerProperties(NetworkWriter writer, PlayerProperties.ExtraData value)
        {
            writer.WritePackedUInt32((uint)value.currHeroUid);
            writer.Write(value.heroID);
            writer.Write(value.userName);
            writer.WritePackedUInt32((uint)value.team);
            writer.Write(value.maxHP);
            writer.Write(value.maxMP);
        }
    }
}
