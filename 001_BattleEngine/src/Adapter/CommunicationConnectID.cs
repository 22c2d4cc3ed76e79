/*
 * Identifies one communication connection by battle, route and client, with value equality over
 * all three fields so it can serve as a dictionary or set key.
 */
using System;

namespace BattleEngine.Adapter
{
    public struct CommunicationConnectID : IEquatable<CommunicationConnectID>
    {
        public uint BattleID;
        public CommunicationRouteID RouteID;
        public byte ClientID;


        /// <summary>
        /// Runs for new CommunicationConnectID() but not for default(CommunicationConnectID) or
        /// fresh array elements, which keep all-zero fields, so those starting states differ at
        /// least in ClientID.
        /// </summary>
        public CommunicationConnectID()
        {
            BattleID = 0;
            RouteID = CommunicationRouteID.Invalid;
            ClientID = 5;
        }

        public CommunicationConnectID(uint battleID, CommunicationRouteID routeID, byte clientID)
        {
            this.BattleID = battleID;
            this.RouteID = routeID;
            this.ClientID = clientID;
        }

        public bool Equals(CommunicationConnectID other)
        {
            return BattleID == other.BattleID && RouteID == other.RouteID && ClientID == other.ClientID;
        }

        public override bool Equals(object obj)
        {
            return obj is CommunicationConnectID && Equals((CommunicationConnectID)obj);
        }

        /// <summary>
        /// Hashes the same three fields Equals compares, so equal IDs always give equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(BattleID, RouteID, ClientID);
        }

        public static bool operator ==(CommunicationConnectID left, CommunicationConnectID right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(CommunicationConnectID left, CommunicationConnectID right)
        {
            return !left.Equals(right);
        }
    }
}
