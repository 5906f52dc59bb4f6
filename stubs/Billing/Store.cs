// Plain stand-in for the billing plug-in, the app store's in-app purchases. It answers unpaid and
// not bought, unless a test's own call sets AnswersPaid.
using System;
using UnityEngine;

namespace Billing {

    public static class Store {
        public static bool AnswersPaid;

        public static void Connect() { Debug.Log("Billing: connected"); }

        public static bool IsPurchased(string productId) { return AnswersPaid; }

        /// <summary>Answers at once: true when paid.</summary>
        public static void Purchase(string productId, Action<bool> onResult) {
            Debug.Log("Billing: " + productId + (AnswersPaid ? " paid" : " unpaid"));
            onResult(AnswersPaid);
        }
    }
}
