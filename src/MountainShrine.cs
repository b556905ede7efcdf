using UnityEngine;

namespace MuckShrineOfTheMountain
{
    // The shrine. It builds its own object rather than using a prefab. It is a SharedObject so
    // that one use counts for every client, not once per client.
    public class MountainShrine : MonoBehaviour, Interactable, SharedObject
    {
        int id;
        ShrineUses shown;
        ShrineUses host;
        float pendingUntil;
        Material[] materials;

        static readonly Color Spent = new Color(0.28f, 0.28f, 0.3f);

        public static void Build(int shrineId, Vector3 ground, int uses)
        {
            GameObject go = new GameObject("ShrineOfTheMountain");
            go.transform.position = ground;
            // Layer 15 is used for the interactable trigger, and the solid child below goes on
            // layer 10. Both numbers are the game's layers.
            go.layer = 15;

            // A trigger box for the player's interaction to find.
            BoxCollider trigger = go.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(2.4f, 3.2f, 2.4f);
            trigger.center = new Vector3(0f, 1.5f, 0f);

            // A separate solid child, so the trigger stays a trigger and the shrine still blocks.
            GameObject body = new GameObject("ShrineOfTheMountain_solid") { layer = 10 };
            body.transform.SetParent(go.transform, false);
            BoxCollider solid = body.AddComponent<BoxCollider>();
            solid.isTrigger = false;
            solid.size = new Vector3(1.6f, 2.3f, 1.6f);
            solid.center = new Vector3(0f, 1.15f, 0f);

            MountainShrine shrine = go.AddComponent<MountainShrine>();
            shrine.SetId(shrineId);
            // Two separate counters. The shown count follows broadcasts and the host count follows
            // charges, so they can disagree for a while.
            shrine.shown = new ShrineUses(uses);
            shrine.host = new ShrineUses(uses);

            shrine.materials = ShrineMesh.Attach(go.transform);

            // Registration is what lets the shared-object id route Interact back to this shrine.
            ResourceManager.Instance.AddObject(shrineId, go);
        }

        public void Interact()
        {
            if (shown == null || shown.Spent) return;
            // This locks the button for 3 seconds after a click, so repeated clicks do not send
            // several requests before the broadcast arrives. AllExecute clears the lock early.
            if (Time.time < pendingUntil) return;
            pendingUntil = Time.time + 3f;
            ClientSend.Interact(id);
        }

        public void LocalExecute()
        {
        }

        // Host only. The host keeps its own count of what it charges, so the buff on the fight
        // follows the host's idea of whether a use is left.
        public void ServerExecute(int fromClient = -1)
        {
            if (!LocalClient.serverOwner) return;
            // The host count is the authority. An extra request after it runs out is dropped
            // without a stack.
            if (host == null || !host.TrySpend()) return;

            // One use. Every use adds one stack; the next boss owns all of them. The announce is
            // the core contract: the player must know their next boss is harder, and that the same
            // shrine can be used again.
            int stacks = MountainPlugin.Ledger.AddStack();
            // If host.Left is 0, the line says "It is spent."
            string line = MountainText.Activation(PlayerNames.Of(fromClient), stacks, host.Left);

            MountainPlugin.Log.LogInfo(line);
            ServerSend.SendChatMessage(-1, "", line);
            Say(line);

            if (MountainPlugin.Cfg != null && MountainPlugin.Cfg.VerboseLogging.Value)
                MountainPlugin.Log.LogInfo("Shrine " + id + " use accepted for client " + fromClient +
                    ". Stacks " + stacks + ".");
        }

        // Broadcast lands here on the host too, so a client that did not click the button still
        // sees it drop and the prompt change.
        public void AllExecute()
        {
            pendingUntil = 0f;
            // This runs once per broadcast on every client, including the host.
            if (shown == null || !shown.TrySpend()) return;
            if (shown.Spent) Grey();
        }

        public void RemoveObject()
        {
            Destroy(gameObject);
        }

        public string GetName()
        {
            // The prompt follows the shown count, not the host count.
            return MountainText.Prompt(shown != null && shown.Spent);
        }

        public bool IsStarted()
        {
            return shown != null && shown.Spent;
        }

        public void SetId(int newId)
        {
            id = newId;
        }

        public int GetId()
        {
            return id;
        }

        void OnDestroy()
        {
            // Each shrine owns copies of its materials, so the copies are ours to free.
            if (materials == null) return;
            for (int i = 0; i < materials.Length; i++)
                if (materials[i] != null) Destroy(materials[i]);
        }

        void Grey()
        {
            if (materials == null) return;
            for (int i = 0; i < materials.Length; i++)
                if (materials[i] != null) materials[i].color = Spent;
        }

        // The host's own in-game line.
        static void Say(string message)
        {
            ChatBox box = ChatBox.Instance;
            if (box != null) box.AppendMessage(-1, message, "");
        }
    }
}
