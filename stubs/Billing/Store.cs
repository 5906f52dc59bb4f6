// Plain stand-in for the billing plug-in, the app store's in-app purchases. It always answers
// unpaid and not bought; only a test's own call sets AnswersPaid, and a host Reset clears it.
using System;
using UnityEngine;

namespace Billing {

    public static class Store {
        public static bool AnswersPaid;

        static Store() { EngineHost.Resetting += () => AnswersPaid = false; }

        public static void Connect() { Debug.Log("Billing: connected"); }

        public static bool IsPurchased(string productId) { return AnswersPaid; }

        /// <summary>Answers at once: true when paid.</summary>
        public static void Purchase(string productId, Action<bool> onResult) {
            Debug.Log("Billing: " + productId + (AnswersPaid ? " paid" : " unpaid"));
            onResult(AnswersPaid);
        }
    }
}
