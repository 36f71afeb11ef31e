/*
 * Models playing cards both as values (suit and rank) and as scene objects built from a card
 * prefab with per-card copies of face and back materials. A card packs into an integer as suit
 * index times 20 plus rank. A table slot packs two such values, one in the low 8 bits and one
 * above them, and Card_OnTable unpacks them. Changing a card's value re-runs SetTextures, which
 * picks the suit's texture column and the rank's symbol index on the face material. Remove
 * destroys the object and both material copies.
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;
namespace Durak.Table
{
    public struct CardTexture
    {

        public Texture texture;
        public StyleRect rect;

        public CardTexture (Texture texture, StyleRect rect) {
            this.texture = texture;
            this.rect = rect;
        }

    }


    public struct CardTransform
    { 
        public Vector3 position;
        public Quaternion rotation;

        public CardTransform(Vector3 position, Quaternion rotation) {
            this.position = position;
            this.rotation = rotation;
        }
    }


    /// <summary>
    /// One table slot: card always exists, while coveredCard exists only when the packed value has
    /// a non-zero upper part.
    /// </summary>
    public class Card_OnTable {

        /* маленькая карта
         * если прикрыта - сверху */
        public Card card;
        
        /* флаг - прикрыта */
        public bool covered;

        /* большая карта - карта снизу */
        public Card coveredCard;
        
        public Card_OnTable (int cardsHash) 
        {
            
            // The low 8 bits give card and the rest give coveredCard; for example 25*256+34 = 6434
            // yields card hash 34 and coveredCard hash 25. A card hash must stay below 256 to fit
            // in the low byte.
            var cr = cardsHash & 0xFF;
            var co = cardsHash >> 8 ;

            Debug.Log(" == парсим пару " + cardsHash + " " + co);
            card = new Card(cr);
            // Zero in the upper part means there is no second card, so coveredCard stays null and
            // covered is false.
            if (co != 0) {
                covered = true;
                coveredCard = new Card(co);;
            } else {
                covered = false;
                coveredCard = null;
            }
        }

        public Card_OnTable (Card card) 
        {
            coveredCard = null;
            this.card = card;
            this.covered = false;
        }

    }


    public class Card  {
        
        public CardSuit suit;
        public int rank;
        
        private GameObject go;
        private Transform cardTransform;
		private MeshRenderer rendererCard;
        private MeshRenderer rendererShirt;

        private Material materialCard;
        private Material materialShirt;

        public readonly Collider collider;

        public bool fixedPosition;

        private Vector3 _position;
        private Quaternion _rotation;


        public Vector3 position {
            get {return _position;}
            // The setter also moves the transform; the getter returns the cached field, which is
            // the default until first assigned.
            set {cardTransform.position = _position = value; }
        }
        public Quaternion rotation {
            get {return _rotation;}
            set {cardTransform.rotation = _rotation = value; }
        }

        public Card (CardSuit suit, int rank) 
        {
            this.suit = suit;
            this.rank = rank;

            go = Object.Instantiate(Resources.Load("cards/card")) as GameObject;
			cardTransform = go.transform;
			rendererCard = cardTransform.Find("card").gameObject.GetComponent<MeshRenderer>();
            rendererShirt = cardTransform.Find("shirt").gameObject.GetComponent<MeshRenderer>();

            materialCard = Object.Instantiate(Resources.Load("materials/cards/face")) as Material;
            materialShirt = Object.Instantiate(Resources.Load("materials/cards/shirt")) as Material;
            
            collider = go.GetComponent<Collider>();

            rendererCard.material = materialCard;
            rendererShirt.material = materialShirt;

            fixedPosition = false;

            SetTextures();
        }


        /// <summary>
        /// Decodes by division: hash 34 gives 34/20 = 1 as the suit index and 34%20 = 14 as the
        /// rank.
        /// </summary>
        public Card (int hash) : this ((CardSuit) (hash/20) , hash%20) 
        {
            var s = hash/20;
            suit = (CardSuit) s;
            rank = hash%20;
        }

        public Card () : this (CardSuit.clubs, 6) 
        {
            
        }

        public int GetCardHash () 
        {
            // Inverse of Card(int) and SetValue(int); the packing round-trips only while rank
            // stays between 0 and 19.
            return (int) suit * 20 + rank;
        }

        public override string ToString ()
		{
			return suit.ToString() + "_" + rank;
		}


        public void CreateGO () 
        {
            Debug.Log("Создаём визуалку для карты");
        }

        public void SetValue (CardSuit suit, int rank) 
        {

            this.suit = suit;
            this.rank = rank;

            SetTextures();
        }

        public void SetValue (int hash) 
        {
            SetValue( (CardSuit) (hash/20) , hash%20);
        }

        public void SetTextures () 
        {
            // Symbol index is rank minus 2, so rank 6 selects index 4 and rank 14 selects index
            // 12.
            var index = rank - 2;
            float column = 0;
            var color = new Color (0.16f, 0.17f, 0.18f);

            // Suit picks a texture column and a symbol colour: hearts 0 and diamonds 1 in red,
            // clubs 2 and spades 3 in the default dark grey.
            switch (suit) {
                case CardSuit.clubs:  column = 2; break;
                case CardSuit.spades: column = 3; break;
                case CardSuit.hearts: column = 0; 
                    color = Color.red;
                    break;
                case CardSuit.diamonds: column = 1;
                    color = Color.red;
                    break;
            }

            var step = 0.16601562f;

            materialCard.mainTexture = Resources.Load("texture/cards/texture_card") as Texture;
            // Horizontal offset is column times step; for example spades give 3 * 0.16601562 =
            // 0.49804686, and the vertical offset stays 0.
            materialCard.mainTextureOffset = new Vector2(column*step, 0);            

            // The ru prefix selects a separate symbol sheet; every other prefix uses the default
            // one.
            if (Localization.prefix == "ru")
            {
                materialCard.SetTexture("_SymbolTex", Resources.Load("texture/cards/numbers_texture_rus_a") as Texture);
            } else {
                materialCard.SetTexture("_SymbolTex", Resources.Load("texture/cards/numbers_texture_a") as Texture);
            }

            materialCard.SetColor("_SymbolColor", color);
            materialCard.SetInt("_SymbolIndex", index);

            materialShirt.mainTexture = Resources.Load("texture/cards/texture_card") as Texture;
            // The back uses the same texture with zero offset, so every card shows the same back
            // whatever its suit.
            materialShirt.mainTextureOffset = new Vector2(0, 0);
        }


        public void Remove () 
        {
            // Both materials are per-card copies, so they are destroyed together with the object.
            GameObject.Destroy(go);
            GameObject.Destroy(materialCard);
            GameObject.Destroy(materialShirt);
        }
    }
}
