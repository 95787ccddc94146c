/*
 * Removes one social link from the game account. ProccessAccountUnlink creates an
 * AccountUnlinkHandler, which hooks GameAccountInfo packets and disconnects, sends the unlink
 * request and treats the next GameAccountInfo as completion. Completion and failure both end in
 * the same LinkerCallback, so the caller learns only that the attempt has finished.
 */
using System;
using UnityEngine;

public class AccountUnlinker {
    public Action LinkerCallback = () => {
    };

    private class AccountUnlinkHandler {
        public Action DoneHandler = () => {
        };

        public Action FailHandler = () => {
        };

        private RequestLinkAccount.SocialType socialType;
        
        public AccountUnlinkHandler(RequestLinkAccount.SocialType socialType) {
            this.socialType = socialType;
            this.Init();
        }

        private void Init() {
            NetworkManager.Instance.AddPacketHook(typeof(GameAccountInfo), OnReceiveGameAccountInfo);
            NetworkManager.Instance.DisconnectHandler += OnDisconnect;
        }
        
        private void Clear() {
            NetworkManager.Instance.RemovePacketHook(typeof(GameAccountInfo), OnReceiveGameAccountInfo);
            NetworkManager.Instance.DisconnectHandler -= OnDisconnect;
        }
        
        /// <summary>
        /// Any GameAccountInfo packet counts as the reply, and its content is not read. Hooks are
        /// removed first so that a later packet cannot run DoneHandler again.
        /// </summary>
        private void OnReceiveGameAccountInfo(Packet pack) {
            this.Clear();
            DoneHandler();
        }
        
        private void OnDisconnect() {
            this.Clear();
            FailHandler();
        }
        
        public void SendRequest() {
            if (!NetworkManager.Instance.SendPacket(RequestUnlinkAccount.MakeRequest(socialType))) {
                OnDisconnect();
            }
        }
    }

    public void ProccessAccountUnlink(RequestLinkAccount.SocialType socialType) {
        AccountUnlinkHandler accountUnlinkHandler = new AccountUnlinkHandler(socialType);
        accountUnlinkHandler.DoneHandler += () => {
            LinkerCallback();
        };
        accountUnlinkHandler.FailHandler += () => {
            LinkerCallback();
        };

        accountUnlinkHandler.SendRequest();
    }

}
