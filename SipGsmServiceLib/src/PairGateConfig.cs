/*
 * Pairs a gate with its configuration and provides a comparer that orders such pairs by the gate's
 * Imei, for use with sorting APIs.
 */
using System;
using System.Collections.Generic;

namespace SipGsmServiceLib
{
    public class PairGateConfig
    {
        public SipGsmGate Gate;
        public SipGsmConfig Config;

        public PairGateConfig(SipGsmGate gate, SipGsmConfig config)
        {
            Gate = gate;
            Config = config;
        }

        public class Comparer : IComparer<PairGateConfig>
        {
            public int Compare(PairGateConfig x, PairGateConfig y)
            {
                // Both pairs and their Gate values must be non-null here.
                return x.Gate.Imei.CompareTo(y.Gate.Imei);
            }
        }
    }
}
